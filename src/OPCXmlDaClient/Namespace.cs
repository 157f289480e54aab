using System;

namespace OPCXmlDaClient
{
	/// <summary>
	/// A collection of namespaces and constant names used by the library.
	/// </summary>
	public class Namespace
	{	
		// portions of a qualified name.
		public const String XML_SCHEMA           = "http://www.w3.org/2001/XMLSchema";
		public const String XML_SCHEMA_INSTANCE  = "http://www.w3.org/2001/XMLSchema-instance";
		public const String OPC                  = "http://schemas.opcfoundation.org/OPC/";
		public const String OPC_SAMPLE           = "http://schemas.opcfoundation.org/OPCSample/";

		// defined namespaces used by the library.
		public const String OPC_DATA_ACCESS      = "http://opcfoundation.org/webservices/XMLDA/1.0/";
		
		// XML Data Exchange namespaces
		public const String OPC_DATA_EXCHANGE    = "http://opcfoundation.org/webservices/DX/10/";
	}
}
