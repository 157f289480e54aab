using System.Xml;
using OPCXmlDaClient;
using Xunit;

public class ConvertTests
{
    static readonly XmlQualifiedName INT = new XmlQualifiedName("int", Namespace.XML_SCHEMA);

    [Fact]
    public void ReadValueOfTextGivesTheTypedValue()
    {
        Assert.Equal(42, Convert.ReadValue("42", INT));
    }
}
