/*
 * Checks OPCXmlDaClient.Convert in xUnit facts: qualified names, reading values from XML elements
 * by xsi:type, forcing values to a type, formatting, deep cloning and comparison, and XML
 * durations and culture-dependent times. The aliases make Convert and Type mean the library's
 * classes rather than System.Convert and System.Type.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using OPCXmlDaClient;
using Xunit;
using Convert = OPCXmlDaClient.Convert;
using Type = OPCXmlDaClient.Type;

public class ConvertTests
{
    static readonly XmlQualifiedName INT = new XmlQualifiedName("int", Namespace.XML_SCHEMA);
    static readonly XmlQualifiedName ARRAY_OF_INT = new XmlQualifiedName("ArrayOfInt", Namespace.OPC_DATA_ACCESS);

    // a reader on the element of an XML value, with the usual prefixes declared.
    static XmlNodeReader Value(string attributes, string content)
    {
        XmlDocument doc = new XmlDocument();
        // Declaring the xsi, xsd and opc prefixes lets attributes such as
        // xsi:type='opc:ArrayOfInt' resolve to full namespaces.
        doc.LoadXml("<Value xmlns:xsi='" + Namespace.XML_SCHEMA_INSTANCE + "' xmlns:xsd='" + Namespace.XML_SCHEMA
            + "' xmlns:opc='http://opcfoundation.org/webservices/XMLDA/1.0/' " + attributes + ">" + content + "</Value>");
        XmlNodeReader reader = new XmlNodeReader(doc);
        // Moves the reader from the document node onto the Value element.
        reader.MoveToContent();
        return reader;
    }

    [Fact]
    public void QualifiedNamesGoBothWays()
    {
        // Without a reader, the prefix "xsd" is kept as the namespace. With a reader, as in the
        // third assert, the prefix resolves to the XML schema namespace.
        Assert.Equal(new XmlQualifiedName("int", "xsd"), Convert.ToQualifiedName("xsd:int"));
        Assert.Equal("xsd:int", Convert.ToQualifiedName(Convert.ToQualifiedName("xsd:int")));
        Assert.Equal(INT, Convert.ToQualifiedName(Value("", ""), "xsd:int"));
        // A prefix with an empty local name gives null.
        Assert.Null(Convert.ToQualifiedName("xsd:"));
        Assert.Equal(INT, Convert.ReadType(Value("xsi:type='xsd:int'", "5")));
    }

    [Fact]
    public void ReadValueTakesTheElementsOwnType()
    {
        Assert.Equal(42, Convert.ReadValue("42", INT));
        // With a null type, the xsi:type of the element decides the type, so "5" becomes an int.
        // Without an xsi:type, as in the next line, the text stays a string.
        Assert.Equal(5, Convert.ReadValue(Value("xsi:type='xsd:int'", "5"), null));
        Assert.Equal("abc", Convert.ReadValue(Value("", "abc"), null));
        Assert.Equal(new[] { 1, 2 }, Convert.ReadValue(Value("xsi:type='opc:ArrayOfInt'", "<int>1</int><int>2</int>"), null));
        Assert.Equal(serverState.suspended, Convert.ReadValue("suspended", Type.GetQName(typeof(serverState))));
    }

    [Fact]
    public void ChangeTypeForcesTheType()
    {
        Assert.Equal(12, Convert.ChangeType("12", INT));
        // Text that does not convert gives 0 instead of an exception. Likewise, 300 is out of
        // range for unsignedByte and gives 0.
        Assert.Equal(0, Convert.ChangeType("twelve", INT));
        Assert.Equal((byte)0, Convert.ChangeType(300, new XmlQualifiedName("unsignedByte", Namespace.XML_SCHEMA)));
        // Forcing to DATE drops the time of day, 9:30.
        Assert.Equal(new DateTime(2020, 5, 17), Convert.ChangeType(new DateTime(2020, 5, 17, 9, 30, 0), Type.DATE));
        Assert.Equal(new[] { 1, 2 }, Convert.ChangeType(new[] { "1", "2" }, ARRAY_OF_INT));
        // A single value forced to an array type becomes a one-element array.
        Assert.Equal(new[] { 7 }, Convert.ChangeType("7", ARRAY_OF_INT));
    }

    [Fact]
    public void ToStringFormatsByType()
    {
        // DateTime.MinValue formats as empty text, and an array formats as its XML type name with
        // its length.
        Assert.Equal("", Convert.ToString(DateTime.MinValue));
        Assert.Equal("ArrayOfInt[3]", Convert.ToString(new[] { 1, 2, 3 }));
        Assert.Equal("VT_ARRAY | VT_I4", Convert.ToString(VarEnum.VT_ARRAY | VarEnum.VT_I4));
        Assert.Equal("-", Convert.ToString(null, INT, "-"));
    }

    [Fact]
    public void CloneAndIsEqualGoIntoNestedArrays()
    {
        object[] original = { 1, new[] { "a", "b" } };
        object[] copy = (object[])Convert.Clone(original);
        // The nested string array is copied rather than shared, which the change to the copy below
        // relies on.
        Assert.NotSame(original[1], copy[1]);
        Assert.True(Convert.IsEqual(original, copy));
        ((string[])copy[1])[1] = "c";
        Assert.False(Convert.IsEqual(original, copy));
        // Equal numbers of different types, int 1 and long 1, compare as unequal.
        Assert.False(Convert.IsEqual(1, 1L));
    }

    [Fact]
    public void DurationsAndTimes()
    {
        TimeSpan span = new TimeSpan(1, 2, 3, 4, 500);
        // One day, 2 hours, 3 minutes and 4.5 seconds becomes P1DT2H3M4.500S. In the next line,
        // -90 seconds gets a leading minus and omits the zero day and hour parts.
        Assert.Equal("P1DT2H3M4.500S", Convert.ToDuration(span));
        Assert.Equal("-PT1M30S", Convert.ToDuration(TimeSpan.FromSeconds(-90)));
        Assert.Equal("PT0S", Convert.ToDuration(TimeSpan.Zero));
        Assert.Equal(TimeSpan.FromDays(1), Convert.ToTimeSpan(Convert.ToDuration(TimeSpan.FromDays(1))));
        Assert.Equal(span, Convert.ToTimeSpan("P1DT2H3M4.500S"));
        Assert.Equal(TimeSpan.Zero, Convert.ToTimeSpan(""));

        // The culture is saved and restored in finally so later tests on this thread do not see
        // en-US or the invariant culture.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            DateTime time = new DateTime(2020, 1, 2, 9, 5, 3, 7);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The date and time pattern follows the current culture, and the 7 milliseconds appear
            // as ".7".
            Assert.Equal("1/2/2020 9:05:03.7 AM", Convert.DateTimeStringMS(time));
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("01/02/2020 09:05:03.7", Convert.DateTimeStringMS(time));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
