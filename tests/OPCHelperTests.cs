/*
 * Each fact calls OPCHelper with the URL from the config file and compares the returned strings
 * with the items and values the server holds. The write fact changes Counter and Setpoint on the
 * server, and no other fact reads those values, so the order of the facts does not change their
 * results.
 */
using OPCXmlDaClient;
using Xunit;

// OPCHelper's jobs over HTTP against the stand-in server that test.sh starts (stubs/OpcXmlDaServer).
public class OPCHelperTests
{
    readonly XMLHelper xmlhelper = new XMLHelper();
    readonly OPCHelper opc = new OPCHelper();

    /// <summary>
    /// Passes the configured URL as it stands, without the GetServiceURL step that the example
    /// program applies.
    /// </summary>
    string Url
    {
        get { return xmlhelper.GetServiceURLConfig(); }
    }

    [Fact]
    public void SettingsComeFromTheConfigFile()
    {
        Assert.Equal("http://127.0.0.1:18080/OpcXmlDa/", xmlhelper.GetServiceURLConfig());
        Assert.Equal("en-US", xmlhelper.GetLocaleIdConfig());
        Assert.Equal("secret", xmlhelper.GetWritePasswordConfig());
    }

    [Fact]
    public void StatusIsTheServerState()
    {
        Assert.Equal("running", opc.GETSERVERSTATUS(Url, "en-US", "t"));
    }

    [Fact]
    public void InfoIsVendorAndProductVersion()
    {
        Assert.Equal("Vendor: Stand-in OPC XML-DA server / Product Version:1.0.0", opc.GETSERVERINFO(Url, "en-US", "t"));
    }

    [Fact]
    public void BrowseFiltersOneLevel()
    {
        // Branches come back prefixed with "+ ". A filter other than branch or item, as in the
        // third assert, lists both kinds.
        Assert.Equal(new[] { "+ Plant/Line1" }, opc.BROWSEELEMENT(Url, "en-US", "t", "Plant", "branch"));
        Assert.Equal(new[] { "Plant/Name" }, opc.BROWSEELEMENT(Url, "en-US", "t", "Plant", "item"));
        Assert.Equal(new[] { "+ Plant/Line1", "Plant/Name" }, opc.BROWSEELEMENT(Url, "en-US", "t", "Plant", "other"));
    }

    [Fact]
    public void TagsStopAtTheLevelLimit()
    {
        // The items under Plant/Line1/Motor1 are not listed at two levels, although the read fact
        // shows that they exist.
        Assert.Equal(new[] { "Plant/Line1/Counter", "Plant/Name", "Setpoint" }, opc.RETURNTAGS(Url, "en-US", "t", "", 2));
    }

    [Fact]
    public void ReadGivesOneValuePerName()
    {
        // An empty name still yields one entry, "-999", so the results stay aligned with the
        // names.
        Assert.Equal(new[] { "Demo plant", "-999", "True" }, opc.READVALUES(Url, "en-US", "t", new[] { "Plant/Name", "", "Plant/Line1/Motor1/Running" }));
    }

    [Fact]
    public void WriteSkipsEmptyNamesAndIsReadBack()
    {
        string[] names = { "Plant/Line1/Counter", "", "Setpoint" };
        // Each written name gives "-999" and the empty name gives null; the read below confirms
        // that both values were stored.
        Assert.Equal(new[] { "-999", null, "-999" }, opc.WRITEVALUES(Url, "en-US", "t", names, new[] { "7", "x", "2.5" }, "secret"));
        Assert.Equal(new[] { "7", "2.5" }, opc.READVALUES(Url, "en-US", "t", new[] { "Plant/Line1/Counter", "Setpoint" }));
    }

    [Fact]
    public void WriteWithAWrongPasswordIsRefused()
    {
        // The password differs from the configured "secret", so the whole write returns null.
        Assert.Null(opc.WRITEVALUES(Url, "en-US", "t", new[] { "Setpoint" }, new[] { "1" }, "wrong"));
    }
}
