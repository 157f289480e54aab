/*
 * Defines a SOAP client proxy and the XML-serialized data classes for the OPC XML-DA calls
 * GetStatus, Browse, Read and Write. Each proxy method passes its in and ref arguments to
 * SoapHttpClientProtocol.Invoke, which serializes them into the request by the attributes on the
 * parameters. Invoke returns an object array whose first entry is the method's result and whose
 * later entries are the ref and out values in declaration order. Every data class is bound to the
 * same namespace through XmlType. XmlSerializer skips reply elements that have no matching field,
 * so only the fields declared here reach callers.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace OPCXmlDaClient.opc.xmlda.client
{
    /// <summary>
    /// SOAP client proxy for an OPC XML-DA 1.0 server, in the form a web reference makes, with the
    /// four calls OPCHelper makes (document/literal, wrapped).
    /// </summary>
    [WebServiceBinding(Name = "OpcXmlDaSrvSoap", Namespace = OpcXmlDaSrv.NS)]
    public class OpcXmlDaSrv : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves both as the XML namespace of all requests and replies and as the prefix of each
        /// SOAPAction.
        /// </summary>
        public const string NS = Namespace.OPC_DATA_ACCESS;

        /// <summary>
        /// Every call posts to this URL; the settings of the base class are otherwise left as they
        /// are.
        /// </summary>
        public OpcXmlDaSrv(string url)
        {
            this.Url = url;
        }

        /// <summary>
        /// The action is NS followed by "GetStatus". Wrapped style puts the parameters inside a
        /// GetStatus element in NS, and [XmlAttribute] sends LocaleID and ClientRequestHandle as
        /// attributes of that element, not as child elements.
        /// </summary>
        [SoapDocumentMethod(NS + "GetStatus", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GetStatusResult")]
        public ReplyBase GetStatus([XmlAttribute] string LocaleID, [XmlAttribute] string ClientRequestHandle, out ServerStatus Status)
        {
            // results[0] holds GetStatusResult and results[1] holds the Status out parameter,
            // following the order of the signature.
            object[] results = this.Invoke("GetStatus", new object[] { LocaleID, ClientRequestHandle });
            Status = (ServerStatus)results[1];
            return (ReplyBase)results[0];
        }

        [SoapDocumentMethod(NS + "Browse", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("BrowseResult")]
        public ReplyBase Browse([XmlElement("PropertyNames")] XmlQualifiedName[] PropertyNames, [XmlAttribute] string LocaleID, [XmlAttribute] string ClientRequestHandle, [XmlAttribute] string ItemPath, [XmlAttribute] string ItemName, [XmlAttribute] ref string ContinuationPoint, [XmlAttribute] int MaxElementsReturned, [XmlAttribute] browseFilter BrowseFilter, [XmlAttribute] string ElementNameFilter, [XmlAttribute] string VendorFilter, [XmlAttribute] bool ReturnAllProperties, [XmlAttribute] bool ReturnPropertyValues, [XmlAttribute] bool ReturnErrorText, [XmlElement("Elements")] out BrowseElement[] Elements, [XmlElement("Errors")] out OPCError[] Errors, [XmlAttribute] out bool MoreElements)
        {
            // The array must list the in and ref parameters in signature order. ContinuationPoint
            // is sent and also returned because it is ref. The reply unpacks as 0 result, 1
            // ContinuationPoint, 2 Elements, 3 Errors and 4 MoreElements.
            object[] results = this.Invoke("Browse", new object[] { PropertyNames, LocaleID, ClientRequestHandle, ItemPath, ItemName, ContinuationPoint, MaxElementsReturned, BrowseFilter, ElementNameFilter, VendorFilter, ReturnAllProperties, ReturnPropertyValues, ReturnErrorText });
            ContinuationPoint = (string)results[1];
            Elements = (BrowseElement[])results[2];
            Errors = (OPCError[])results[3];
            MoreElements = (bool)results[4];
            return (ReplyBase)results[0];
        }

        [SoapDocumentMethod(NS + "Read", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ReadResult")]
        public ReplyBase Read(RequestOptions Options, ReadRequestItemList ItemList, out ReplyItemList RItemList, [XmlElement("Errors")] out OPCError[] Errors)
        {
            // Options and ItemList carry no XmlAttribute, so each is sent as a child element of
            // Read.
            object[] results = this.Invoke("Read", new object[] { Options, ItemList });
            RItemList = (ReplyItemList)results[1];
            Errors = (OPCError[])results[2];
            return (ReplyBase)results[0];
        }

        [SoapDocumentMethod(NS + "Write", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("WriteResult")]
        public ReplyBase Write(RequestOptions Options, WriteRequestItemList ItemList, [XmlAttribute] bool ReturnValuesOnReply, out ReplyItemList RItemList, [XmlElement("Errors")] out OPCError[] Errors)
        {
            // ReturnValuesOnReply goes out as an attribute, while Options and ItemList go out as
            // child elements.
            object[] results = this.Invoke("Write", new object[] { Options, ItemList, ReturnValuesOnReply });
            RItemList = (ReplyItemList)results[1];
            Errors = (OPCError[])results[2];
            return (ReplyBase)results[0];
        }
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class ReplyBase
    {
        /// <summary>
        /// The attribute text is mapped to a member of serverState; XmlSerializer throws on text
        /// that names no member.
        /// </summary>
        [XmlAttribute]
        public serverState ServerState;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class ServerStatus
    {
        /// <summary>
        /// VendorInfo is read from a child element of Status, and ProductVersion from an attribute
        /// of Status.
        /// </summary>
        public string VendorInfo;

        [XmlAttribute]
        public string ProductVersion;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class BrowseElement
    {
        [XmlAttribute]
        public string ItemPath;

        [XmlAttribute]
        public string ItemName;

        [XmlAttribute]
        public bool IsItem;

        [XmlAttribute]
        public bool HasChildren;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class OPCError
    {
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class RequestOptions
    {
        [XmlAttribute]
        public bool ReturnItemTime;

        [XmlAttribute]
        public bool ReturnItemName;

        [XmlAttribute]
        public string LocaleID;

        [XmlAttribute]
        public string ClientRequestHandle;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class ReadRequestItemList
    {
        /// <summary>
        /// XmlElement on an array writes each entry as a repeated Items element directly under the
        /// list, with no wrapping array element.
        /// </summary>
        [XmlElement("Items")]
        public ReadRequestItem[] Items;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class ReadRequestItem
    {
        [XmlAttribute]
        public string ClientItemHandle;

        [XmlAttribute]
        public string ItemName;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class WriteRequestItemList
    {
        [XmlElement("Items")]
        public ItemValue[] Items;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class ReplyItemList
    {
        [XmlElement("Items")]
        public ItemValue[] Items;
    }

    [XmlType(Namespace = OpcXmlDaSrv.NS)]
    public class ItemValue
    {
        /// <summary>
        /// Declared as object, so XmlSerializer writes xsi:type for the value it holds and, when
        /// reading, picks the CLR type from the xsi:type it finds.
        /// </summary>
        public object Value;

        /// <summary>
        /// Serialized as a QName attribute, so its namespace is written through a prefix declared
        /// in the document.
        /// </summary>
        [XmlAttribute]
        public XmlQualifiedName ValueTypeQualifier;

        [XmlAttribute]
        public string ItemName;

        [XmlAttribute]
        public string ClientItemHandle;
    }
}
