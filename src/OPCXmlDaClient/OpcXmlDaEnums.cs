/*
 * Enumerations for OPC XML-DA messages, each tagged with one shared XML namespace so XmlSerializer
 * reads and writes them as schema types of that namespace, with member names rather than numbers
 * appearing as the XML text.
 */
using System.Xml.Serialization;

namespace OPCXmlDaClient
{
    #region types
    /// <summary>
    /// Serialized as the text all, branch or item; the numbers matter only inside code.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://opcfoundation.org/webservices/XMLDA/1.0/")]
    public enum browseFilter
    {
        all = 0,
        branch = 1,
        item = 2,
    }

    [XmlTypeAttribute(Namespace = "http://opcfoundation.org/webservices/XMLDA/1.0/")]
    public enum interfaceVersion
    {
        XML_DA_Version_1_0 = 0,
    }


    [XmlTypeAttribute(Namespace = "http://opcfoundation.org/webservices/XMLDA/1.0/")]
    public enum limitBits
    {
        none = 0,
        low = 1,
        high = 2,
        constant = 3,
    }

    /// <summary>
    /// The numbering groups the families: bad is 0 to 8, uncertain 9 to 13 and good 14 to 15.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://opcfoundation.org/webservices/XMLDA/1.0/")]
    public enum qualityBits
    {
        bad = 0,
        badConfigurationError = 1,
        badNotConnected = 2,
        badDeviceFailure = 3,
        badSensorFailure = 4,
        badLastKnownValue = 5,
        badCommFailure = 6,
        badOutOfService = 7,
        badWaitingForInitialData = 8,
        uncertain = 9,
        uncertainLastUsableValue = 10,
        uncertainSensorNotAccurate = 11,
        uncertainEUExceeded = 12,
        uncertainSubNormal = 13,
        good = 14,
        goodLocalOverride = 15,
    }

    [XmlTypeAttribute(Namespace = "http://opcfoundation.org/webservices/XMLDA/1.0/")]
    public enum serverState
    {
        running = 0,
        failed = 1,
        noConfig = 2,
        suspended = 3,
        test = 4,
        commFault = 5,
    }
    #endregion
}
