// A plain stand-in for an OPC XML-DA 1.0 server, the host that commands devices and that this
// machine lacks. It hosts itself with HttpListener and answers GetStatus, Browse, Read and Write
// (SOAP 1.1, document/literal) over the items of AddressSpace.xml, whose values live in memory.
// Anything else gets a SOAP fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;

namespace OpcXmlDaServer
{
    class Item
    {
        public string Type;
        public string Value;
        public DateTime Time = DateTime.UtcNow;
    }

    class Program
    {
        const string SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        const string NS = "http://opcfoundation.org/webservices/XMLDA/1.0/";
        const string XSI = "http://www.w3.org/2001/XMLSchema-instance";
        const string XSD = "http://www.w3.org/2001/XMLSchema";

        static readonly DateTime startTime = DateTime.UtcNow;
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        static string vendorInfo, productVersion;

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:18080/OpcXmlDa/";
            XmlDocument space = new XmlDocument();
            space.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddressSpace.xml"));
            vendorInfo = space.DocumentElement.GetAttribute("VendorInfo");
            productVersion = space.DocumentElement.GetAttribute("ProductVersion");
            foreach (XmlElement e in space.DocumentElement.SelectNodes("Item"))
            {
                names.Add(e.GetAttribute("Name"));
                items[e.GetAttribute("Name")] = new Item { Type = e.GetAttribute("Type"), Value = Parse(e.GetAttribute("Type"), e.GetAttribute("Value")) };
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("OPC XML-DA stand-in listening on " + prefix);
            while (true)
            {
                Serve(listener.GetContext());
            }
        }

        static void Serve(HttpListenerContext context)
        {
            DateTime rcvTime = DateTime.UtcNow;
            byte[] reply;
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement call = Child(Child(request.DocumentElement, "Body", SOAP), null, NS);
                if (call == null)
                {
                    throw new ArgumentException("no OPC XML-DA call in the SOAP body");
                }
                reply = Envelope(w =>
                {
                    w.WriteStartElement(call.LocalName + "Response", NS);
                    switch (call.LocalName)
                    {
                        case "GetStatus": GetStatus(w, call, rcvTime); break;
                        case "Browse": Browse(w, call, rcvTime); break;
                        case "Read": ReadOrWrite(w, call, rcvTime, false); break;
                        case "Write": ReadOrWrite(w, call, rcvTime, true); break;
                        default: throw new NotSupportedException(call.LocalName + " is not served");
                    }
                    w.WriteEndElement();
                });
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = Envelope(w =>
                {
                    w.WriteStartElement("Fault", SOAP);
                    w.WriteElementString("faultcode", "soap:Client");
                    w.WriteElementString("faultstring", e.Message);
                    w.WriteEndElement();
                });
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        static byte[] Envelope(Action<XmlWriter> body)
        {
            MemoryStream stream = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SOAP);
                w.WriteAttributeString("xmlns", "xsi", null, XSI);
                w.WriteAttributeString("xmlns", "xsd", null, XSD);
                w.WriteStartElement("Body", SOAP);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return stream.ToArray();
        }

        static void GetStatus(XmlWriter w, XmlElement call, DateTime rcvTime)
        {
            Reply(w, "GetStatusResult", call, rcvTime);
            w.WriteStartElement("Status", NS);
            w.WriteAttributeString("StartTime", Time(startTime));
            w.WriteAttributeString("ProductVersion", productVersion);
            w.WriteElementString("VendorInfo", NS, vendorInfo);
            // Only version 1.0 is ever listed here, whatever the request asks for.
            w.WriteElementString("SupportedInterfaceVersions", NS, "XML_DA_Version_1_0");
            w.WriteEndElement();
        }

        // the branches and items one level under ItemName, in the order of the address space.
        static void Browse(XmlWriter w, XmlElement call, DateTime rcvTime)
        {
            // MaxElementsReturned and ContinuationPoint are never read and MoreElements is never
            // written, so every match comes back in one reply. An OPC XML-DA server may instead
            // split a browse over several calls. ReturnAllProperties and PropertyNames are ignored
            // too, and no properties are written.
            string itemName = call.GetAttribute("ItemName");
            string start = itemName == "" ? "" : itemName + "/";
            string filter = call.GetAttribute("BrowseFilter");
            string elementNameFilter = call.GetAttribute("ElementNameFilter");
            string nameFilter = "^" + Regex.Escape(elementNameFilter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            Reply(w, "BrowseResult", call, rcvTime);
            List<string> seen = new List<string>();
            foreach (string name in names)
            {
                if (!name.StartsWith(start, StringComparison.Ordinal))
                {
                    continue;
                }
                string last = name.Substring(start.Length).Split('/')[0];
                bool isItem = start + last == name;
                if (seen.Contains(last) || (filter == "branch" && isItem) || (filter == "item" && !isItem)
                    || (elementNameFilter != "" && !Regex.IsMatch(last, nameFilter)))
                {
                    continue;
                }
                seen.Add(last);
                w.WriteStartElement("Elements", NS);
                w.WriteAttributeString("Name", last);
                w.WriteAttributeString("ItemName", start + last);
                w.WriteAttributeString("IsItem", XmlConvert.ToString(isItem));
                w.WriteAttributeString("HasChildren", XmlConvert.ToString(!isItem));
                w.WriteEndElement();
            }
        }

        // one reply item for each requested item, in the request's order.
        static void ReadOrWrite(XmlWriter w, XmlElement call, DateTime rcvTime, bool write)
        {
            XmlElement options = Child(call, "Options", NS);
            bool returnValues = !write || XmlConvert.ToBoolean(call.GetAttribute("ReturnValuesOnReply"));
            Reply(w, write ? "WriteResult" : "ReadResult", options, rcvTime);
            w.WriteStartElement("RItemList", NS);
            foreach (XmlElement request in Children(Child(call, "ItemList", NS), "Items", NS))
            {
                Item item;
                string error = null;
                if (!items.TryGetValue(request.GetAttribute("ItemName"), out item))
                {
                    error = "E_UNKNOWNITEMNAME";
                }
                else if (write)
                {
                    try
                    {
                        item.Value = Parse(item.Type, Child(request, "Value", NS).InnerText);
                        item.Time = DateTime.UtcNow;
                    }
                    catch (Exception)
                    {
                        error = "E_BADTYPE";
                    }
                }

                w.WriteStartElement("Items", NS);
                if (Flag(options, "ReturnItemName"))
                {
                    w.WriteAttributeString("ItemName", request.GetAttribute("ItemName"));
                }
                if (request.HasAttribute("ClientItemHandle"))
                {
                    w.WriteAttributeString("ClientItemHandle", request.GetAttribute("ClientItemHandle"));
                }
                if (error != null)
                {
                    w.WriteStartAttribute("ResultID");
                    w.WriteQualifiedName(error, NS);
                    w.WriteEndAttribute();
                    w.WriteStartElement("Quality", NS);
                    w.WriteAttributeString("QualityField", "bad");
                    w.WriteEndElement();
                }
                else
                {
                    if (Flag(options, "ReturnItemTime"))
                    {
                        w.WriteAttributeString("Timestamp", Time(item.Time));
                    }
                    if (returnValues)
                    {
                        w.WriteStartElement("Value", NS);
                        w.WriteStartAttribute("type", XSI);
                        w.WriteQualifiedName(item.Type, XSD);
                        w.WriteEndAttribute();
                        w.WriteString(item.Value);
                        w.WriteEndElement();
                    }
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        static void Reply(XmlWriter w, string name, XmlElement request, DateTime rcvTime)
        {
            w.WriteStartElement(name, NS);
            w.WriteAttributeString("RcvTime", Time(rcvTime));
            w.WriteAttributeString("ReplyTime", Time(DateTime.UtcNow));
            if (request != null && request.HasAttribute("ClientRequestHandle"))
            {
                w.WriteAttributeString("ClientRequestHandle", request.GetAttribute("ClientRequestHandle"));
            }
            // The stub always writes "running". An OPC XML-DA server reports its actual state,
            // which can also be states such as suspended or failed.
            w.WriteAttributeString("ServerState", "running");
            w.WriteEndElement();
        }

        // the text of a value of an XML schema type; throws when the text does not convert.
        static string Parse(string type, string text)
        {
            XmlSchemaType.GetBuiltInSimpleType(new XmlQualifiedName(type, XSD)).Datatype.ParseValue(text, null, null);
            return text;
        }

        static bool Flag(XmlElement element, string name)
        {
            return element != null && element.HasAttribute(name) && XmlConvert.ToBoolean(element.GetAttribute(name));
        }

        static string Time(DateTime time)
        {
            return XmlConvert.ToString(time, XmlDateTimeSerializationMode.Utc);
        }

        static XmlElement Child(XmlElement parent, string name, string ns)
        {
            foreach (XmlElement child in Children(parent, name, ns))
            {
                return child;
            }
            return null;
        }

        // the child elements in a namespace, of one name or (name null) of any.
        static IEnumerable<XmlElement> Children(XmlElement parent, string name, string ns)
        {
            if (parent == null)
            {
                yield break;
            }
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && node.NamespaceURI == ns && (name == null || node.LocalName == name))
                {
                    yield return (XmlElement)node;
                }
            }
        }
    }
}
