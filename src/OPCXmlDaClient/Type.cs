using System;
using System.Xml;
using System.Xml.Serialization;

namespace OPCXmlDaClient
{
	/// <summary>
	/// The XML types Convert handles and the CLR types that stand for them.
	/// </summary>
	public class Type
	{
		public static readonly XmlQualifiedName ANY_TYPE = new XmlQualifiedName("anyType",  Namespace.XML_SCHEMA);
		public static readonly XmlQualifiedName STRING   = new XmlQualifiedName("string",   Namespace.XML_SCHEMA);
		public static readonly XmlQualifiedName DATETIME = new XmlQualifiedName("dateTime", Namespace.XML_SCHEMA);
		public static readonly XmlQualifiedName TIME     = new XmlQualifiedName("time",     Namespace.XML_SCHEMA);
		public static readonly XmlQualifiedName DATE     = new XmlQualifiedName("date",     Namespace.XML_SCHEMA);
		public static readonly XmlQualifiedName DURATION = new XmlQualifiedName("duration", Namespace.XML_SCHEMA);
		public static readonly XmlQualifiedName QNAME    = new XmlQualifiedName("QName",    Namespace.XML_SCHEMA);

		// pairs of an XML type name and its CLR type; the first name of a CLR type is the one written for it.
		private static readonly object[] TABLE =
		{
			ANY_TYPE,                        typeof(object),
			Xsd("byte"),                     typeof(sbyte),
			Xsd("unsignedByte"),             typeof(byte),
			Xsd("short"),                    typeof(short),
			Xsd("unsignedShort"),            typeof(ushort),
			Xsd("int"),                      typeof(int),
			Xsd("unsignedInt"),              typeof(uint),
			Xsd("long"),                     typeof(long),
			Xsd("unsignedLong"),             typeof(ulong),
			Xsd("float"),                    typeof(float),
			Xsd("double"),                   typeof(double),
			Xsd("decimal"),                  typeof(decimal),
			DATETIME,                        typeof(DateTime),
			TIME,                            typeof(DateTime),
			DATE,                            typeof(DateTime),
			DURATION,                        typeof(TimeSpan),
			Xsd("boolean"),                  typeof(bool),
			STRING,                          typeof(String),
			QNAME,                           typeof(XmlQualifiedName),
			Opc("ArrayOfByte"),              typeof(sbyte[]),
			Opc("ArrayOfShort"),             typeof(short[]),
			Opc("ArrayOfUnsignedShort"),     typeof(ushort[]),
			Opc("ArrayOfInt"),               typeof(int[]),
			Opc("ArrayOfUnsignedInt"),       typeof(uint[]),
			Opc("ArrayOfLong"),              typeof(long[]),
			Opc("ArrayOfUnsignedLong"),      typeof(ulong[]),
			Opc("ArrayOfFloat"),             typeof(float[]),
			Opc("ArrayOfDouble"),            typeof(double[]),
			Opc("ArrayOfDecimal"),           typeof(decimal[]),
			Opc("ArrayOfDateTime"),          typeof(DateTime[]),
			Opc("ArrayOfBoolean"),           typeof(bool[]),
			Opc("ArrayOfString"),            typeof(String[]),
			Opc("ArrayOfAnyType"),           typeof(object[]),
			Enum(typeof(browseFilter)),      typeof(browseFilter),
			Enum(typeof(interfaceVersion)),  typeof(interfaceVersion),
			Enum(typeof(limitBits)),         typeof(limitBits),
			Enum(typeof(qualityBits)),       typeof(qualityBits),
			Enum(typeof(serverState)),       typeof(serverState)
		};

		private static XmlQualifiedName Xsd(String name)
		{
			return new XmlQualifiedName(name, Namespace.XML_SCHEMA);
		}

		private static XmlQualifiedName Opc(String name)
		{
			return new XmlQualifiedName(name, Namespace.OPC_DATA_ACCESS);
		}

		// an enum is named by its own name in the namespace of its XmlType attribute.
		private static XmlQualifiedName Enum(System.Type type)
		{
			XmlTypeAttribute attribute = (XmlTypeAttribute)Attribute.GetCustomAttribute(type, typeof(XmlTypeAttribute));
			return new XmlQualifiedName(type.Name, attribute.Namespace);
		}

		/// <summary>
		/// Returns the CLR type of an XML type name, or null when it has none.
		/// </summary>
		public static System.Type GetType(XmlQualifiedName type)
		{
			for (int ii = 0; ii < TABLE.Length; ii += 2)
			{
				if ((XmlQualifiedName)TABLE[ii] == type)
				{
					return (System.Type)TABLE[ii+1];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the XML type name of a CLR type; a type without one is written as a string.
		/// </summary>
		public static XmlQualifiedName GetQName(System.Type type)
		{
			for (int ii = 0; ii < TABLE.Length; ii += 2)
			{
				if ((System.Type)TABLE[ii+1] == type)
				{
					return (XmlQualifiedName)TABLE[ii];
				}
			}

			return STRING;
		}

		/// <summary>
		/// Returns true if the XML type name stands for an array.
		/// </summary>
		public static bool IsArray(XmlQualifiedName type)
		{
			System.Type ctype = GetType(type);
			return ctype != null && ctype.IsArray;
		}

		/// <summary>
		/// Returns the XML type name of an array type's elements, or null when it is no array.
		/// </summary>
		public static XmlQualifiedName GetElementType(XmlQualifiedName type)
		{
			if (!IsArray(type))
			{
				return null;
			}

			return GetQName(GetType(type).GetElementType());
		}
	}
}
