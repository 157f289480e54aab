/*
 * Checks XMLHelper against exact expected strings: UpdateXml re-lays out XML and MsTimeString
 * formats a time of day.
 */
using System;
using OPCXmlDaClient;
using Xunit;

public class XMLHelperTests
{
    readonly XMLHelper xmlhelper = new XMLHelper();

    [Fact]
    public void UpdateXmlLaysOutOneElementALine()
    {
        string xml = "<?xml version=\"1.0\"?><a x=\"1\"><b>5</b><c y=\"2\"/><d p=\"1\" q=\"2\" r=\"3\" s=\"4\"><e/></d></a>";
        // The expected layout uses CRLF line ends, four spaces per level, and puts each attribute
        // of d on its own line.
        string expected = "<?xml version=\"1.0\"?>\r\n<a x=\"1\">\r\n    <b>5</b>\r\n    <c\r\n        y = 2 />\r\n"
            + "    <d\r\n        p=\"1\"\r\n        q=\"2\"\r\n        r=\"3\"\r\n        s=\"4\"\r\n    >\r\n        <e />\r\n    </d>\r\n</a>\r\n";
        Assert.Equal(expected, xmlhelper.UpdateXml(xml));
        // Input line breaks and indents are replaced.
        Assert.Equal("<a>\r\n    <b>5</b>\r\n    <c />\r\n</a>\r\n", xmlhelper.UpdateXml("<a>\n  <b>5</b>\n  <c/>\n</a>"));
        Assert.Equal("", xmlhelper.UpdateXml(""));
        // Null gives an empty string, like empty input.
        Assert.Equal("", xmlhelper.UpdateXml(null));
    }

    [Fact]
    public void MsTimeStringIsNotPadded()
    {
        // The date is dropped and no field is zero-padded.
        Assert.Equal("9:5:3.7", xmlhelper.MsTimeString(new DateTime(2020, 1, 2, 9, 5, 3, 7)));
    }
}
