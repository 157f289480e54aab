using System;
using OPCXmlDaClient.opc.xmlda.client;

using System.Xml;

namespace OPCXmlDaClient
{
    /// <summary>
	/// This class is a collection of functions to wrap the Opc XML-DA SDK functions as simplified ones.
	/// </summary>
    public class OPCHelper
    {
        /// <summary>
        /// Provides the configured write password.
        /// </summary>
        XMLHelper xmlhelper = new XMLHelper();
        /// <summary>
        /// Each call creates a new proxy for the given URL and returns only the reply's ServerState
        /// as text.
        /// </summary>
        public string GETSERVERSTATUS(string ServiceURL, string LocaleId, string ClientHandle)
        {
            string result = "";

            OpcXmlDaSrv da = new OpcXmlDaSrv(ServiceURL);

            // get server status.
            ServerStatus status;
            ReplyBase rpy = da.GetStatus(
                LocaleId,
                ClientHandle,
                out status);
            result = rpy.ServerState.ToString();

            return result;
        }
        /// <summary>
        /// This makes the same GetStatus request as GETSERVERSTATUS, but reports vendor and product
        /// version from the status output.
        /// </summary>
        public string GETSERVERINFO(string ServiceURL, string LocaleId, string ClientHandle)
        {
            string result = "";

            OpcXmlDaSrv da = new OpcXmlDaSrv(ServiceURL);

            // get server status.
            ServerStatus status;
            ReplyBase rpy = da.GetStatus(
                LocaleId,
                ClientHandle,
                out status);
            result = "Vendor: " + status.VendorInfo + " / Product Version:" + status.ProductVersion;

            return result;
        }
        // 1단계 태그들만 읽는다.
        public string[] BROWSEELEMENT(string ServiceURL, string LocaleId, string ClientHandle, string cbBrowseItemPath, string browseFilterStr)
        {
            // Returns one entry per non-null element of a single level under the given path. The
            // array grows by one for each element.
            string[] retBuff = new string[0];

            OpcXmlDaSrv da = new OpcXmlDaSrv(ServiceURL);

            // browse the server.
            String requestedItemName = null;
            browseFilter BrowseFilter = browseFilter.all;
            // Any string other than "branch" or "item", including null, browses all elements.
            if (browseFilterStr == "branch") BrowseFilter = browseFilter.branch;
            else if (browseFilterStr == "item") BrowseFilter = browseFilter.item;
            else BrowseFilter = browseFilter.all;
            // get properties if the are requested.
            bool returnAllProperties = false;
            bool returnPropertyValues = false;

            // QNames in c# :    new System.Xml.XmlQualifiedName(XML-DA Namespace, <namespace>)

            // to retrieve all property ID's, leave second param as null.
            // otherwise retrieve only properties you want returned
            System.Xml.XmlQualifiedName[] propertyNames =
            		null;
            returnAllProperties = false;
            returnPropertyValues = false;
            BrowseElement[] elements;
            OPCError[] errors;
            bool moreElements;
            // At most 100 elements are requested, and moreElements is not checked, so only that
            // first batch is returned.
            ReplyBase rpy = da.Browse(
                propertyNames,				// no property names supplied.
                LocaleId,
                ClientHandle,						// identifies the request.
                null,
                cbBrowseItemPath,
                ref requestedItemName,
                100,                                // max elements
                BrowseFilter,
                "",
                "",
                returnAllProperties,				// a list of properties is not returned.
                returnPropertyValues,				// item properties not needed.
                true,
                out elements,
                out errors,
                out moreElements
                );

            if (elements != null)
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    if (elements[i] != null)
                    {
                        int rows = retBuff.Length + 1;
                        ResizeSDListArray(ref retBuff, rows);
                        // Branches are marked with a leading "+ " and items are not. Both are
                        // shown as path concatenated with name.
                        if (elements[i].IsItem)
                            retBuff[rows - 1] = elements[i].ItemPath + elements[i].ItemName;
                        else
                            retBuff[rows - 1] = "+ " + elements[i].ItemPath + elements[i].ItemName;
                    }
                }
            }
            return retBuff;
        }

        /// <summary>
        /// Write a value
        /// </summary>
        /// <returns></returns>
        public string[] WRITEVALUES(string ServiceURL, string LocaleId, string ClientHandle, string[] WRITEITEMLIST, string[] WRITEVALUELIST, string tbWritePW)
		{
            // The result has one slot per requested name, including empty names that are never
            // sent.
            string[] retBuff = new string[WRITEITEMLIST.Length];

            string WRITEPW = xmlhelper.GetWritePasswordConfig();
            // The password is checked only when one is configured. A mismatch returns null without
            // contacting the server.
            if (WRITEPW != null)
            {
                if (WRITEPW != tbWritePW) return null;
            }

            // construct the request.
            int size = WRITEITEMLIST.Length;
            int[] arrIdx = new int[size];

            WriteRequestItemList writeitems = new WriteRequestItemList();
            writeitems.Items = new ItemValue[size];
            int w = 0;
            for (int i = 0; i < WRITEITEMLIST.Length; i++)
            {
                // Empty names are skipped and the rest are packed from slot 0. Slots left over at
                // the end of the request array stay null.
                if (WRITEITEMLIST[i] != "")
                {
                    arrIdx[w] = i;

                    writeitems.Items[w] = new ItemValue();
                    writeitems.Items[w].ClientItemHandle = "";
                    writeitems.Items[w].ItemName = WRITEITEMLIST[i];
                    // WRITEVALUELIST is indexed alongside WRITEITEMLIST, so it must be at least as
                    // long. Every value is sent as text qualified as VT_STR.
                    writeitems.Items[w].Value = WRITEVALUELIST[i];
                    writeitems.Items[w].ValueTypeQualifier = new System.Xml.XmlQualifiedName("VT_STR");
                    w++;
                }
            }

            // create the request.
            RequestOptions options = new RequestOptions();
            options.ReturnItemTime = true;
            options.ReturnItemName = true;
            options.LocaleID = LocaleId;
            options.ClientRequestHandle = ClientHandle;

            // write the tags.

            OpcXmlDaSrv da4 = new OpcXmlDaSrv(ServiceURL);

            ReplyItemList items4;
            OPCError[] errors4;
            ReplyBase rpy4 = da4.Write(
                options,
                writeitems,
                false,
                out items4,
                out errors4);

            // Each reply fills the slot of the name it was sent for. With names {"A", "", "B"},
            // the two replies land in slots 0 and 2 and slot 1 stays null.
            w = 0;
            foreach (ItemValue item in items4.Items)
            {
                /// Get the string value of the values read.
                if (item.Value != null)
                {
                    retBuff[arrIdx[w]] = item.Value.ToString();
                }
                else
                {
                    // "-999" marks a reply item that carried no value.
                    retBuff[arrIdx[w]] = "-999";
                }
                w++;
            }

            return retBuff;
        }

        /// <summary>
        /// Read a values
        /// </summary>
        /// <returns></returns>
        public string[] READVALUES(string ServiceURL, string LocaleId, string ClientHandle, string[] READITEMLIST)
        {
            string[] retBuff = new string[READITEMLIST.Length];

            // construct the request.
            int size = READITEMLIST.Length;

            ReadRequestItemList itemlist = new ReadRequestItemList();
            itemlist.Items = new ReadRequestItem[size];
            int j = 0;
            for (int i = 0; i < READITEMLIST.Length; i++)
            {
                // Unlike WRITEVALUES, every name is sent, including empty ones.
                itemlist.Items[j] = new ReadRequestItem();
                itemlist.Items[j].ClientItemHandle = "";
                itemlist.Items[j].ItemName = READITEMLIST[i];
                j++;
            }

            // create the request.
            RequestOptions options = new RequestOptions();
            options.ReturnItemTime = true;
            options.ReturnItemName = true;
            options.LocaleID = LocaleId;
            options.ClientRequestHandle = ClientHandle;

            // read the tags.
            OpcXmlDaSrv da2 = new OpcXmlDaSrv(ServiceURL);

            ReplyItemList items2;
            OPCError[] errors2;

            ReplyBase rpy2 = da2.Read(
                options,
                itemlist,
                out items2,
                out errors2);

            j = 0;
            // Results are placed in reply order, and "-999" marks a reply item that has no value.
            foreach (ItemValue tagValue in items2.Items)
            {
                /// Get the string value of the values read.
                if (tagValue.Value != null)
                {
                    retBuff[j] = tagValue.Value.ToString();
                }
                else
                {
                    retBuff[j] = "-999";
                }
                j++;
            }

            return retBuff;
        }

        /// <summary>
        /// Return a tags list
        /// </summary>
        /// <returns></returns>
        public string[] RETURNTAGS(string ServiceURL, string LocaleId, string ClientHandle, string cbBrowseItemPath, int LEVELLIMIT)
        {
            // The top level browsed here counts as level 0 for the depth passed to RETURNITEMS.
            int LEVELNO = 0;
            string[] retBuff = new string[0];
            string[] tagBuff = new string[0];

            OpcXmlDaSrv da = new OpcXmlDaSrv(ServiceURL);

            // browse the server.
            String requestedItemName = null;
            browseFilter BrowseFilter = browseFilter.all;
            // get properties if the are requested.
            bool returnAllProperties = false;
            bool returnPropertyValues = false;

            // QNames in c# :    new System.Xml.XmlQualifiedName(XML-DA Namespace, <namespace>)

            // to retrieve all property ID's, leave second param as null.
            // otherwise retrieve only properties you want returned
            System.Xml.XmlQualifiedName[] propertyNames =
            		null;
            returnAllProperties = false;
            returnPropertyValues = false;
            BrowseElement[] elements;
            OPCError[] errors;
            bool moreElements;
            ReplyBase rpy = da.Browse(
                propertyNames,				// no property names supplied.
                LocaleId,
                ClientHandle,						// identifies the request.
                null,
                cbBrowseItemPath,
                ref requestedItemName,
                100,                                // max elements
                BrowseFilter,			// return all elements.
                "",                               // return all tags, nothing is to be filtered.
                "",
                returnAllProperties,				// a list of properties is not returned.
                returnPropertyValues,				// item properties not needed.
                true,
                out elements,
                out errors,
                out moreElements
                );

            if (elements != null)
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    if (elements[i] != null)
                    {
                        int index = retBuff.Length;

                        // Branches themselves are not listed; only the leaves found beneath them
                        // are appended.
                        if (elements[i].HasChildren == true)
                        {
                            // read the children level.
                            tagBuff = RETURNITEMS(ServiceURL, LocaleId, ClientHandle, elements[i].ItemPath + elements[i].ItemName, LEVELNO, LEVELLIMIT);
                            
                            int secondRows = retBuff.Length + tagBuff.Length;
                            ResizeSDListArray(ref retBuff, secondRows);
                            for (int j = 0; j < tagBuff.Length; j++)
                            {
                                retBuff[index + j] = tagBuff[j];
                            }
                        }
                        else
                        {
                            // get the item name.
                            int rows = retBuff.Length + 1;
                            ResizeSDListArray(ref retBuff, rows);
                            retBuff[rows-1] = elements[i].ItemPath + elements[i].ItemName;
                        }
                    }
                }
            }
                // Leaves appear in browse order, with each branch's leaves inserted where that
                // branch was found.
                return retBuff;
        }

        /// <summary>
        /// Return a tags list
        /// </summary>
        /// <returns></returns>
        private string[] RETURNITEMS(string ServiceURL, string LocaleId, string ClientHandle, string cbBrowseItemPath, int LEVELNO, int LEVELLIMIT)
        {
            string[] retBuff = new string[0];
            string[] tagBuff = new string[0];

            OpcXmlDaSrv da = new OpcXmlDaSrv(ServiceURL);

            // browse the server.
            String requestedItemName = null;
            browseFilter BrowseFilter = browseFilter.all;
            // get properties if the are requested.
            bool returnAllProperties = false;
            bool returnPropertyValues = false;

            // QNames in c# :    new System.Xml.XmlQualifiedName(XML-DA Namespace, <namespace>)

            // to retrieve all property ID's, leave second param as null.
            // otherwise retrieve only properties you want returned
            System.Xml.XmlQualifiedName[] propertyNames =
            		null;
            returnAllProperties = false;
            returnPropertyValues = false;
            BrowseElement[] elements;
            OPCError[] errors;
            bool moreElements;
            ReplyBase rpy = da.Browse(
                propertyNames,				// no property names supplied.
                LocaleId,
                ClientHandle,						// identifies the request.
                null,
                cbBrowseItemPath,
                ref requestedItemName,
                100,                                // max elements
                BrowseFilter,			// return all elements.
                "",                               // return all tags, nothing is to be filtered.
                "",
                returnAllProperties,				// a list of properties is not returned.
                returnPropertyValues,				// item properties not needed.
                true,
                out elements,
                out errors,
                out moreElements
                );

            if (elements != null)
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    
                    if (elements[i] != null)
                    {
                        int index = retBuff.Length;

                            if (elements[i].HasChildren == true)
                            {
                                // A deeper level is browsed only while LEVELNO + 1 < LEVELLIMIT.
                                // With LEVELLIMIT 2, the levels reached are the root, its branches
                                // and one level below them. Branches beyond that are neither
                                // listed nor expanded.
                                if (LEVELNO + 1 < LEVELLIMIT)
                                {
                                    // read the children level.
                                    tagBuff = RETURNITEMS(ServiceURL, LocaleId, ClientHandle, elements[i].ItemPath + elements[i].ItemName, LEVELNO + 1, LEVELLIMIT);

                                    int secondRows = retBuff.Length + tagBuff.Length;
                                    ResizeSDListArray(ref retBuff, secondRows);
                                    for (int j = 0; j < tagBuff.Length; j++)
                                    {
                                        retBuff[index + j] = tagBuff[j];
                                    }
                                }
                            }
                            else
                            {
                                // get the item name.
                                int rows = retBuff.Length + 1;
                                ResizeSDListArray(ref retBuff, rows);
                                // Only leaves are recorded, as path concatenated with name.
                                retBuff[rows - 1] = elements[i].ItemPath + elements[i].ItemName;
                            }
                    }
                }
            }
            return retBuff;
        }

        /// <summary>
        /// Replaces the array with a new one of length rows, copying as many old entries as fit.
        /// Shrinking truncates and growing leaves new slots null. Each call copies the whole array.
        /// </summary>
        private void ResizeSDListArray(ref string[] original, int rows)
        {
            // Find Old Data
            string[] bufdata = new string[rows];
            int oldrows = original.GetLength(0);
            int startidx = oldrows;
            if (oldrows > rows) startidx = rows;
            for (int i = 0; i < startidx; i++)
            {
                bufdata[i] = original[i];
            }
            original = bufdata;
        }

    }
}
