/*
 * Reads client settings from the application's appSettings and reformats XML text into indented
 * lines. UpdateXml runs one XmlTextReader over the input and passes it to the Read helpers, which
 * write the node the reader is on. The loop keeps two values between nodes: the indent string and
 * the type of the previous node. Together these decide where line breaks go and when the indent
 * grows or shrinks.
 */
using System;
using System.Configuration;
using System.Xml;

namespace OPCXmlDaClient
{
    public class XMLHelper
    {
        /// <summary>
        /// AppSettingsReader throws when the key is missing rather than returning a default, so the
        /// catch turns that into null.
        /// </summary>
        public string GetServiceURLConfig()
        {
            try
            {
                AppSettingsReader reader = new AppSettingsReader();
                return reader.GetValue("ServiceURL", "".GetType()).ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the argument unchanged.
        /// </summary>
        public string GetServiceURL(string ServiceURL)
        {
            return ServiceURL;
        }

        public string GetLocaleIdConfig()
        {
            // Here the reader is built outside the try, so only a failing GetValue is turned into
            // null.
            AppSettingsReader reader = new AppSettingsReader();
            try
            {
                return reader.GetValue("LocaleId", "".GetType()).ToString();
            }
            catch
            {
                return null;
            }
        }

        public string GetWritePasswordConfig()
        {
            AppSettingsReader reader = new AppSettingsReader();
            try
            {
                return reader.GetValue("WritePassword", "".GetType()).ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fields are not zero-padded, so 09:05:03.007 becomes "9:5:3.7".
        /// </summary>
        public string MsTimeString(DateTime time)
        {
            return (time.Hour.ToString() + ":" + time.Minute.ToString() + ":" + time.Second.ToString() + "." + time.Millisecond.ToString());
        }

        public string UpdateXml(string xml)
        {
            string strXml = "";
            // Null or empty input yields an empty string.
            if (xml == null || xml == "")
            {
                return strXml;
            }
            string indent = "";
            XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Document, null);
            // With no resolver, external references in the text are not fetched.
            reader.XmlResolver = null;

            XmlNodeType preNodeType = XmlNodeType.None;

            while (reader.Read())
            {
                // Indent grows only when an element, empty or not, directly follows another open
                // tag, so an element holding only text stays on one line, as in <a>5</a>.
                // IsStartElement first moves past whitespace and comments to the next content.
                if (reader.NodeType != XmlNodeType.XmlDeclaration && reader.IsStartElement()
                    && (preNodeType == XmlNodeType.Element || preNodeType == XmlNodeType.Attribute))
                {
                    strXml += "\r\n";
                    indent += "    "; // 4 spaces
                }
                if (reader.IsEmptyElement)
                {
                    strXml += ReadEmptyElement(reader, indent);
                    strXml += "\r\n";

                    // The empty element counts as closed, so a following sibling is not indented
                    // further and a following parent end tag moves back one level.
                    preNodeType = XmlNodeType.EndElement;

                    continue;
                }
                // Okay we're dealing with the tag name based off our node type
                if (reader.NodeType == XmlNodeType.XmlDeclaration)
                {
                    strXml += ReadDeclaration(reader, indent);
                    strXml += "\r\n";
                    continue;
                }
                else if (reader.IsStartElement())
                {
                    strXml += ReadStartElement(reader, indent);
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // An end tag goes on its own indented line only after another end tag; after
                    // text it stays on the text's line. Worked example: <a><b>5</b></a> gives
                    // "<a>", a line "    <b>5</b>", then "</a>".
                    if (preNodeType == XmlNodeType.EndElement)
                    {
                        // The guard keeps the indent from going below zero when end tags outnumber
                        // indent steps.
                        if (indent.Length >= 4)
                        {
                            indent = indent.Substring(0, indent.Length - 4);
                        }
                        strXml += indent;
                    }
                    strXml += ReadEndElement(reader, indent);
                    strXml += "\r\n";
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    // Value holds decoded text, so entities appear as their characters.
                    strXml += reader.Value;
                }

                // The declaration and empty-element branches skip this, so the declaration leaves
                // the type unchanged and an empty element keeps EndElement.
                preNodeType = reader.NodeType;
            }
            return strXml;
        }

        public string ReadDeclaration(XmlTextReader reader, string indent)
        {
            string strXml = "";
            strXml += indent;
            strXml += ("<?");
            // Writes the declaration name and its raw value, for example <?xml version="1.0"?>.
            strXml += (reader.Name);
            strXml += (" ");
            strXml += (reader.Value);
            strXml += ("?>");

            return strXml;
        }

        public string ReadEmptyElement(XmlTextReader reader, string indent)
        {
            string strXml = "";
            strXml += indent + "<" + reader.Name;
            if (reader.HasAttributes)
            {
                // Each attribute goes on its own line, four spaces past the tag, as name = value
                // without quotes.
                while (reader.MoveToNextAttribute())
                {
                    strXml += "\r\n" + indent + "    " + reader.Name + " = " + reader.Value;
                }
            }
            strXml += " />";
            return strXml;

        }

        public string ReadStartElement(XmlTextReader reader, string indent)
        {
            string strXml = "";

            strXml += indent;
            strXml += ("<");
            strXml += (reader.Name);
            bool oneAttributePerLine = false;

            // With four or more attributes, each attribute goes on its own line four spaces past
            // the tag, and the closing > sits on its own line at the tag's indent. With up to
            // three, they stay on the tag line.
            if (reader.AttributeCount > 3)
            {
                oneAttributePerLine = true;
            }

            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    strXml += oneAttributePerLine ? "\r\n" + indent + "    " : " ";
                    strXml += (reader.Name);
                    strXml += ("=\"");
                    strXml += (reader.Value);
                    strXml += ("\"");
                } while (reader.MoveToNextAttribute());
            }
            strXml += oneAttributePerLine ? "\r\n" + indent + ">" : ">";
            return strXml;
        }

        /// <summary>
        /// The indent argument is not used; UpdateXml writes any indentation before calling this.
        /// </summary>
        public string ReadEndElement(XmlTextReader reader, string indent)
        {
            string strXml = "";
            strXml += "</";
            strXml += (reader.Name);
            strXml += (">");
            return strXml;
        }
    }
}
