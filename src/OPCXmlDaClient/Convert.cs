using System;
using System.Xml;



namespace OPCXmlDaClient
{
	/// <summary>
	/// A utility class for converting to and from soap encoded C# objects.
	/// </summary>
	public class Convert
	{
		#region Static Methods

		/// <summary>
		/// Parses a string containing a prefix and local name and returns an Qualified name (qname).
		/// </summary>
		public static XmlQualifiedName ToQualifiedName(String qname)
		{
			// Without a reader the prefix text itself becomes the namespace, so "xsd:int" yields
			// name "int" with namespace "xsd".
			return ToQualifiedName(null, qname);
		}

		/// <summary>
		/// Parses a string containing a prefix and local name and returns an Qualified name (qname).
		/// </summary>
		public static XmlQualifiedName ToQualifiedName(XmlReader reader, String qname)
		{
			String name = qname;
			String prefix = "";
			
			// LastIndexOf splits at the final colon, so "a:b:c" gives prefix "a:b" and name "c".
			// With no colon the prefix is empty and the reader is asked for the default namespace.
			int index = (qname == null) ? -1 : qname.LastIndexOf(":");
			if (index != -1)
			{
				prefix = qname.Substring(0, index);
				name   = qname.Substring(index+1, qname.Length-index-1);
			}
	
			// A trailing colon such as "xsd:" leaves an empty local name, and the result is null
			// rather than a name.
			if (name == null || name == "")
			{
				return null;
			}
			
			if (reader != null)
			{
				String ns = reader.LookupNamespace(prefix);

				// The prefix is replaced only when the reader resolves it to a non-empty URI.
				// Otherwise the unresolved prefix text stays as the namespace.
				if (ns != null && ns != "")
				{
					prefix = ns;
				}
			}
			
			return new XmlQualifiedName(name, prefix);
		}

		/// <summary>
		/// Returns the qname for the XmlQualifiedName
		/// </summary>
		public static String ToQualifiedName(XmlQualifiedName name)
		{
			if (name == null)
			{
				return null;
			}

			return name.Namespace + ":" + name.Name;
		}

		/// <summary>
		/// Reads the type attribute of the current element and returns it as a Qualified name (qname).
		/// </summary>
		public static XmlQualifiedName ReadType(XmlReader reader)
		{
			if (reader != null && reader.IsStartElement())
			{
				// The type attribute is looked up in the XML Schema instance namespace (xsi:type).
				// Null is returned when the reader is not positioned on a start element.
				return ToQualifiedName(reader, reader.GetAttribute("type", Namespace.XML_SCHEMA_INSTANCE));
			}
			
			return null;
		}

		/// <summary>
		/// Reads the next value from the reader.
		/// </summary>
		public static object ReadValue(XmlNodeReader reader, XmlQualifiedName type)
		{
			// read the type from a node.
			if (type == null || type == Type.ANY_TYPE)
			{
				// When no usable type is given, the element's own type attribute decides. If the
				// element has none, the value is read as a string.
				type = ReadType(reader);

				if (type == null)
				{
					type = Type.STRING;
				}
			}
			
			// check if array.
			if (!Type.IsArray(type))
			{
				// ReadString consumes the element's text content, which is then parsed as a single
				// value.
				return ReadValue(reader.ReadString(), type);
			}

			// get element type.			
			XmlQualifiedName elementType = Type.GetElementType(type);
			
			// read array children.
			reader.ReadStartElement();
			// Each child is read with the element type and its end tag is consumed. The loop stops
			// at the first node that is not a start element.
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			
			while (reader.IsStartElement())
			{			
				list.Add(ReadValue(reader, elementType));
				reader.ReadEndElement();
			}
			
			// return array.
			return list.ToArray(Type.GetType(elementType));
		}

		/// <summary>
		/// Reads the next value from the reader.
		/// </summary>
		public static object ReadValue(String text, XmlQualifiedName type)
		{
			// get the equivalent type in C#.
			System.Type ctype = Type.GetType(type);

			if (ctype == null)
			{
				return null;
			}

			// enumerated types.
			if (ctype.IsEnum)
			{
				// Enum names are matched case-sensitively, and an unknown name throws rather than
				// returning null.
				return Enum.Parse(ctype, text, false);
			}

			// simple types.
			if (ctype == typeof(sbyte))
			{
				return XmlConvert.ToSByte(text);
			}
			
			if (ctype == typeof(byte))
			{
				return XmlConvert.ToByte(text);
			}
			
			if (ctype == typeof(short))
			{
				return XmlConvert.ToInt16(text);
			}
			
			if (ctype == typeof(ushort))
			{
				return XmlConvert.ToUInt16(text);
			}

			if (ctype == typeof(int))
			{
				return XmlConvert.ToInt32(text);
			}
			
			if (ctype == typeof(uint))
			{
				return XmlConvert.ToUInt32(text);
			}

			if (ctype == typeof(long))
			{
				return XmlConvert.ToInt64(text);
			}

			if (ctype == typeof(ulong))
			{
				return XmlConvert.ToUInt64(text);
			}
			
			if (ctype == typeof(float))
			{
				return XmlConvert.ToSingle(text);
			}

			if (ctype == typeof(double))
			{
				return XmlConvert.ToDouble(text);
			}

			if (ctype == typeof(decimal))
			{
				return XmlConvert.ToDecimal(text);
			}

			if (ctype == typeof(DateTime))
			{
				// The parsed time is converted to local time, so an offset in the text shifts the
				// returned value.
				return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Local);
			}

			if (ctype == typeof(TimeSpan))
			{
				return XmlConvert.ToTimeSpan(text);
			}

			if (ctype == typeof(bool))
			{
				return XmlConvert.ToBoolean(text);
			}
			
			if (ctype == typeof(String))
			{
				return text;
			}

			// Unrecognised target types give null rather than throwing.
			return null;
		}	

		/// <summary>
		/// Makes a deep copy of a value.
		/// </summary>
		public static object Clone(object original)
		{
			// null objects cannot be cloned.
			if (original == null)
			{
				return null;
			}

			// get the type.
			System.Type type = original.GetType();

			// check if array.
			if (type.IsArray)
			{
				// make a copy of each element.
				Array source = (Array)original;
				
				// Elements are cloned recursively, so nested arrays are copied too. The copy keeps
				// the source's element type.
				System.Collections.ArrayList list = new System.Collections.ArrayList();

				foreach (object o in source)
				{
					list.Add(Clone(o));
				}

				// convert to a strongly typed array.
				return list.ToArray(type.GetElementType());
			}

			// check if IClonable interface is supported.
			if (!type.IsValueType)
			{
				// Value types skip this and are returned boxed as they are. Reference types
				// without ICloneable are returned as the same reference.
				ICloneable cloneable = original as ICloneable;

				if (cloneable != null)
				{
					return cloneable.Clone();
				}
			}					
						
			// simple types.
			return original;
		}
		
		/// <summary>
		/// Compares two objects.
		/// </summary>
		public static bool IsEqual(object value1, object value2)
		{
			// check if both objects are null.
			if (value1 == null && value2 == null)
			{
				return true;
			}
			
			// check if only one is null.
			if (value1 == null || value2 == null)
			{
				return false;
			}

			// check for equal types.
			if (value1.GetType() != value2.GetType())
			{
				// Values of different runtime types are unequal even when numerically equal: an
				// int 1 against a long 1 gives false.
				return false;
			}
			
			// get the type.
			System.Type type = value1.GetType();

			// check if array.
			if (!type.IsArray)
			{
				return value1.Equals(value2);
			}

			// compare each element in the array.
			Array source  = (Array)value1;
			Array target  = (Array)value2;
			
			if (source.Length != target.Length)
			{
				return false;
			}
			
			// The elements are compared recursively, so nested arrays compare by content rather
			// than by reference.
			for (int ii = 0; ii < source.Length; ii++)
			{
				if (!IsEqual(source.GetValue(ii), target.GetValue(ii)))
				{
					return false;
				}
			}

			return true;
		}


		

		/// <summary>
		/// Forces a value to the specified type.
		/// </summary>
		public static object ChangeType(object original, XmlQualifiedName type)
		{
			// check is original is null.
			if (original == null)
			{
				return null;
			}
			
			// this is the default type.
			if (type == null || type == Type.ANY_TYPE)
			{
				// With no target type, the result is a deep copy of the input.
				return Clone(original);
			}

			// handle dates and durations.			
			System.Type stype = null;

			if (type == Type.DATE)
			{
				// Only year, month and day are kept, built up from MinValue. Any time of day is
				// dropped, and input that cannot be converted yields MinValue.
				DateTime datetime1 = DateTime.MinValue;
				try
				{
					DateTime dt = System.Convert.ToDateTime(original);
					datetime1 = datetime1.AddYears(dt.Year - 1);
					datetime1 = datetime1.AddMonths(dt.Month - 1);
					datetime1 = datetime1.AddDays(dt.Day - 1);

				}
				catch
				{
				}

				return datetime1;
			}
			
			if (type == Type.TIME)
			{
				DateTime datetime = DateTime.MinValue;
				
				try
				{
					// Only the time of day is kept, placed on the MinValue date. Input that cannot
					// be converted yields MinValue.
					datetime = datetime.Add(System.Convert.ToDateTime(original).TimeOfDay);
				}
				catch
				{
				}	
							
				return datetime;							
			}
			
			if (type == Type.DURATION)
			{
				TimeSpan timespan = TimeSpan.Zero;

				try
				{
					// Only string input is converted. A non-string input or unparsable text gives
					// TimeSpan.Zero.
					timespan = XmlConvert.ToTimeSpan((String)original);
				}
				catch
				{
				}
				
				return timespan;
			}

			// convert simple types.
			stype = Type.GetType(type);

			if (stype == null)
			{
				return null;
			}

			// A failed conversion does not throw. It falls through to the catch, which returns the
			// target type's zero, false, MinValue or empty string.
			try
			{
				// simple types.
				if (stype == typeof(sbyte))
				{
					return System.Convert.ToSByte(original);
				}
				
				if (stype == typeof(byte))
				{
					return System.Convert.ToByte(original);
				}
				
				if (stype == typeof(short))
				{
					return System.Convert.ToInt16(original);
				}
				
				if (stype == typeof(ushort))
				{
					return System.Convert.ToUInt16(original);
				}

				if (stype == typeof(int))
				{
					return System.Convert.ToInt32(original);
				}
				
				if (stype == typeof(uint))
				{
					return System.Convert.ToUInt32(original);
				}

				if (stype == typeof(long))
				{
					return System.Convert.ToInt64(original);
				}

				if (stype == typeof(ulong))
				{
					return System.Convert.ToUInt64(original);
				}
				
				if (stype == typeof(float))
				{
					return System.Convert.ToSingle(original);
				}

				if (stype == typeof(double))
				{
					return System.Convert.ToDouble(original);
				}

				if (stype == typeof(decimal))
				{
					return System.Convert.ToDecimal(original);
				}

				if (stype == typeof(DateTime))
				{
					return System.Convert.ToDateTime(original);
				}

				if (stype == typeof(bool))
				{
					return System.Convert.ToBoolean(original);
				}
				
				if (stype == typeof(String))
				{
					return original.ToString();
				}
			}
			
			catch 
			{
				// For example, 300 converted to byte overflows and yields 0.
				if (stype == typeof(sbyte))
				{
					return System.Convert.ToSByte(0);
				}
				
				if (stype == typeof(byte))
				{
					return System.Convert.ToByte(0);
				}
				
				if (stype == typeof(short))
				{
					return System.Convert.ToInt16(0);
				}
				
				if (stype == typeof(ushort))
				{
					return System.Convert.ToUInt16(0);
				}

				if (stype == typeof(int))
				{
					return System.Convert.ToInt32(0);
				}
				
				if (stype == typeof(uint))
				{
					return System.Convert.ToUInt32(0);
				}

				if (stype == typeof(long))
				{
					return System.Convert.ToInt64(0);
				}

				if (stype == typeof(ulong))
				{
					return System.Convert.ToUInt64(0);
				}
				
				if (stype == typeof(float))
				{
					return System.Convert.ToSingle(0);
				}

				if (stype == typeof(double))
				{
					return System.Convert.ToDouble(0);
				}

				if (stype == typeof(decimal))
				{
					return System.Convert.ToDecimal(0);
				}

				if (stype == typeof(DateTime))
				{
					return DateTime.MinValue;
				}

				if (stype == typeof(bool))
				{
					return System.Convert.ToBoolean(false);
				}
				
				if (stype == typeof(String))
				{
					return "";
				}
			}

			// enumerated types.
			if (stype.IsEnum)
			{
				// Strings are parsed as enum names, case-sensitively. Any other value is taken as
				// its Int32 number.
				if (original.GetType() == typeof(String))
				{
					return Enum.Parse(stype, (String)original, false);
				}

				return Enum.ToObject(stype, System.Convert.ToInt32(original));
			}
			
			// check if orginal is an array.
			if (stype.IsArray)
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();

				XmlQualifiedName elementType = Type.GetElementType(type);

				if (original.GetType().IsArray)
				{
					foreach (object value in (Array)original)
					{
						list.Add(ChangeType(value, elementType));
					}
				}
				else
				{
					// A single non-array value becomes a one-element array.
					list.Add(ChangeType(original, elementType));
				}

				// return a strongly typed array.
				return list.ToArray(stype.GetElementType());
			}
			
			// cannot perform conversion.
			return null;
		}
		
		/// <summary>
		/// Converts an object to an equivalent string value as an array.
		/// </summary>
		public static String ToString(Object source)
		{
			return ToString(source, null, "");
		}

		/// <summary>
		/// Converts an object to an equivalent string value as the specified type.
		/// </summary>
		public static String ToString(Object source, XmlQualifiedName type)
		{
			return ToString(source, type, "");
		}

		/// <summary>
		/// Converts an object to an equivalent string value as the specified type.
		/// </summary>
		public static String ToString(Object source, XmlQualifiedName type, String nullText)
		{
			// check if the value is blank.
			if (source == null)
			{
				// The one- and two-argument overloads pass an empty string here, so null formats
				// as "".
				return nullText;
			}			
			
			if (type == null || type == Type.ANY_TYPE)
			{
				// With no type given, the type is inferred from the value's runtime type. If none
				// is found, plain ToString is used.
				type = Type.GetQName(source.GetType());
			
				// cannot determine type.				
				if (type == null)
				{
					return source.ToString();
				}
			}

			if (type == Type.DURATION)
			{
				try
				{
					if (source.GetType() != typeof(string))
					{
						return source.ToString();
					}

					return ((System.TimeSpan)source).ToString();
				}
				catch
				{
					return source.ToString();
				}
			}

			if (type == Type.DATETIME)
			{
				// shows MinValue as blank so we don't have to see 01/01/0001 00:00:00
				if ((System.DateTime)source == System.DateTime.MinValue)
				{
					return String.Empty;
				}

				return ((System.DateTime)source).ToString();
			}
			
			if (type == Type.TIME)
			{
				// Short date and time forms follow the current culture.
				return ((System.DateTime)source).ToShortTimeString();
			}

			if (type == Type.DATE)
			{
				return ((System.DateTime)source).ToShortDateString();
			}
			
			if (type == Type.QNAME)
			{
				return ((XmlQualifiedName)source).Name;
			}

			if (Type.IsArray(type))
			{
				// Array contents are not listed; only the type name and length are shown. A
				// three-element array appears as the name followed by "[3]".
				return String.Format("{0}[{1}]", type.Name, ((Array)source).GetLength(0));
			}

			// format variant types.
			if (source.GetType() == typeof(System.Runtime.InteropServices.VarEnum))
			{
				String leading = null;
				int enumValue = (int)source;
				
				// The VT_ARRAY flag is shown as a prefix. When it is absent, leading stays null
				// and concatenates as empty.
				if ((enumValue & (int)(System.Runtime.InteropServices.VarEnum.VT_ARRAY)) != 0)
                    leading = "VT_ARRAY | ";

                // Masking with 0x0FFF keeps only the base variant type, so VT_ARRAY | VT_I4
                // (0x2003) prints as "VT_ARRAY | VT_I4".
                enumValue &= 0x0FFF;

                    return leading + Enum.ToObject(typeof(System.Runtime.InteropServices.VarEnum), enumValue).ToString();

			}
			

			// use standard .NET ToString().
			return source.ToString();
		}

		/// <summary>
		/// Returns an ISO8601 duration string for a TimeSpan.
		/// </summary>
		public static String ToDuration(TimeSpan timespan)
		{
			/// returned string
			string retStr = "";

			// if zero then return a 0 duration.
			if (timespan == TimeSpan.Zero)
			{
				// Zero is written explicitly because every component below would otherwise be
				// omitted.
				return "PT0S";
			}

			/// if time is negative, then convert the values to positive for now
			if (timespan < TimeSpan.Zero)
			{
				// The sign is written once in front and the magnitude is formatted, so minus 90
				// seconds gives "-PT1M30S".
				timespan = timespan.Negate();
				retStr += "-";
			}
			
			retStr += "P";

			if (timespan.Days > 0)
			{
				retStr += String.Format("{0}D", timespan.Days);
			}

			// Days are the largest unit used, and zero-valued parts are left out. For example, 1
			// day 2 h 3 min 4.5 s gives "P1DT2H3M4.500S", and whole days give "P1D" with no "T".
			if (timespan.Hours > 0 || timespan.Minutes > 0 || timespan.Seconds > 0 || timespan.Milliseconds > 0)
			{
				retStr += "T";
			}

			if (timespan.Hours > 0)
			{
				retStr += String.Format("{0}H", timespan.Hours);
			}

			if (timespan.Minutes > 0)
			{
				retStr += String.Format("{0}M", timespan.Minutes);
			}
			
			if (timespan.Milliseconds > 0)
			{
				/// if there are milliseconds in the timespan, then we have to break it off
				/// manually, since the built in ToString() will still be in .20S format, which
				/// will cause an error
				retStr += String.Format("{0,1:0}", timespan.Seconds);
				retStr += ".";
				// Milliseconds are padded to three digits, so 4 s 5 ms gives "4.005S".
				retStr += String.Format("{0,3:000}S", timespan.Milliseconds);
			}
			else if (timespan.Seconds > 0)
			{
				retStr += String.Format("{0}S", timespan.Seconds);
			}
				
			return retStr;

		}

		/// <summary>
		/// Converts an ISO8601 to a TimeSpan.
		/// </summary>
		public static TimeSpan ToTimeSpan(string duration)
		{
			/// if blank, return timespan of 0
			if ((duration == null) || (duration == ""))
			{
				// Null or empty input means a zero duration instead of a parse exception.
				return TimeSpan.Zero;
			}
			
			return System.Xml.XmlConvert.ToTimeSpan(duration);

		}

		/// <summary>
		/// Returns the datetime as a string with millisecond precision.
		/// </summary>
		public static String DateTimeStringMS(DateTime dt)
		{
			/// Convert the text to string.
			String timeString = dt.ToString();
	
			/// create a millisecond string.
			String ms = "." + dt.Millisecond.ToString();

			/// insert the millisecond amount before the AM/PM designator.
			if (timeString.EndsWith("M"))
			{
				// The milliseconds go before the space that precedes the AM/PM designator. They
				// are not padded, so 7 ms shows as ".7".
				timeString = timeString.Insert(timeString.Length-3, ms);
			}
			else
			{
				timeString += ms;
			}

			/// Return the time string.
			return timeString;
		}		

		#endregion
	}
}
