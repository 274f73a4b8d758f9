using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace Agilent.TMFramework.Sequencing.Design
{

	public class SequenceSerializer : MarshalByRefObject
	{
		/// <summary>
		/// if this string is changed, change the equivelent in TMComponentModel.xsd
		/// </summary>
		private const string		s_rootElementName = "TMComponent";

		private const string		s_defaultNameSpaceUri = "http://www.agilent.com/schemas/TMFramework/Sequence/2006";

		/// <summary>
		/// Used to determine if a version needs to be re-converted
		/// When an object is serialized and deserialized on the client side and 
		/// sent back to the host, an Embedded tag takes care of not converting 
		/// the version. This is to prevent re-converting the version on the client side.
		/// </summary>
		private const string		s_embedded = "Embedded";

		/// <summary>
		/// Length attribute for Array Values
		/// </summary>
		private const string		s_lengthAttribute = "length";

		/// <summary>
		/// Value for an xml element
		/// </summary>
		private const string		s_valueElement = "Value";

		/// <summary>
		/// 'xmlns' - used when writing namespaces
		/// </summary>
		private const string		s_xmlnsName = "xmlns";

		/// <summary>
		/// keyword used in the attribute which stores the dataversion
		/// </summary>
		private const string		s_dataVersionName = "dataVersion";
								
		//
		//  Regular Expressions used to parse primitives from strings
		//
		static private Regex s_charRegex =
			new Regex(@"^\s*'(?<search>.*)'\s*$",RegexOptions.Compiled);

		static private Regex s_stringRegex =
			new Regex(@"^\s*""(?<search>.*)""\s*$",RegexOptions.Compiled);

		static private Regex s_intRegex =
			new Regex(@"^\s*(?<search>[+-]?\d+)\s*$",RegexOptions.Compiled);

		static private Regex s_realRegex =
			new Regex(@"^\s*(?<search>[+-]?\d*[\.]?\d*[eE][+-]?\d*|[+-]?\d*[\.]\d*)\s*$",RegexOptions.Compiled);

		static private Regex s_boolRegex =
			new Regex(@"^\s*(?i)(?<search>true|false)\s*$",RegexOptions.Compiled);

		bool
			m_debugSerialization;

		string
			m_fileName;

		Stream
			m_stream;

		XmlTextReader
			m_xmlReader;

		XmlTextWriter
			m_xmlWriter;

		bool
			m_endDocumentNeeded;

		int
			m_currentAddNodeIndex = -1;

		ArrayList
			m_addNodeStack = new ArrayList();

		string
			m_fullTypeName = string.Empty,
			m_assemblyName = string.Empty;

		int
			m_currentNameSpaceIndex = -1;

		ArrayList
			m_nameSpaceStack = new ArrayList();

		/// <summary>
		/// List of all Document versions for each typeId
		/// </summary>
		SortedList
			m_docVersions = new SortedList();

		/// <summary>
		/// this is the version string within the document which can represent
		/// multiple definitions 's_dataVersionName="5:1:1"
		/// </summary>
		string
			m_currentCompoundVersion = string.Empty;

		/// <summary>
		/// Contains the offset to the current point in the compound version string
		/// this offset is used to read the string as a stream allowing the version list without
		/// having to resort to "split" and suffer the performance penalty.
		/// </summary>
		int
			m_currentCompoundVersionIndex = 0;

		#region Constructors
		//
		// constructors
		//
		public SequenceSerializer(string fileName)
		{
			m_fileName		= fileName;
			m_stream		= null;
		}

		public SequenceSerializer(Stream stream)
		{
			m_fileName		= string.Empty;
			m_stream		= stream;
		}

		#endregion

		#region Reader
		//
		// Reader
		//

		private void OpenReader()
		{
			//
			// open the reader
			//
			if (m_fileName.Length > 0)
			{
				m_stream = new FileStream(m_fileName,FileMode.Open,FileAccess.Read);
			}
			
			//
			// initialize the xml reader
			//
			m_xmlReader = new XmlTextReader(m_stream);
			m_xmlReader.XmlResolver = null;

			//
			// jump to the first element so we do not need to call MoveToContent all the time
			//
			m_xmlReader.MoveToContent();
		}

		public XmlTextReader XmlReader
		{
			get
			{
				if (m_xmlReader == null)
					OpenReader();

				return m_xmlReader;
			}
		}

		public int ReaderLineNumber
		{
			get
			{
				if (m_xmlReader == null)
					return -1;
				else
					return m_xmlReader.LineNumber;
			}
		}

		public int ReaderLinePosition
		{
			get
			{
				if (m_xmlReader == null)
					return -1;
				else
					return m_xmlReader.LinePosition;
			}
		}
		#endregion

		#region Writer
		//
		// Writer
		//
		private void OpenWriter()
		{
			//
			// open the file stream
			//
			if (m_fileName.Length > 0)
			{
				m_stream = new FileStream(m_fileName,FileMode.Create);
			}
			
			//
			// open the xml writer
			//
			m_xmlWriter = new XmlTextWriter(m_stream,System.Text.Encoding.Default);

			//
			// set the format style and start the document
			//
			m_xmlWriter.Formatting = Formatting.Indented;

			m_xmlWriter.WriteStartDocument();
			m_endDocumentNeeded = true;
		}

		public XmlTextWriter XmlWriter
		{
			get
			{
				if (m_xmlWriter == null)
					OpenWriter();

				return m_xmlWriter;
			}
		}

		#endregion

		#region Closing

		public void Close()
		{
			//
			// close the reader
			//
			if (m_xmlReader != null)
			{
				m_xmlReader.Close();
				m_xmlReader = null;
			}

			//
			// close the writer
			//
			if (m_xmlWriter != null)
			{
				this.Flush();
				
				m_xmlWriter.Close();
				m_xmlWriter = null;
			}
		}

		public void Flush()
		{
			if (m_xmlWriter != null)
			{
				if (m_endDocumentNeeded)
				{
					m_xmlWriter.WriteEndDocument();
					m_endDocumentNeeded = false;
				}
					
				m_xmlWriter.Flush();
			}
		}

		#endregion

		#region Writing nodes

		public void StartAddValue(string name)
		{
			m_currentAddNodeIndex++;
			m_addNodeStack.Add(QualifiedName(name));
			
			if (m_xmlWriter == null)
				OpenWriter();

			m_xmlWriter.WriteStartElement(QualifiedName(name));
		}

		public void StopAddValue(string name)
		{
			string currentName = (string)m_addNodeStack[m_currentAddNodeIndex];
			name = QualifiedName(name);
			
			if (currentName != name)
				throw new SerializationException(SR.GetString("XmlStopAddValueNameMismatch", name, currentName));

			m_addNodeStack.RemoveAt(m_currentAddNodeIndex--);

			if (m_xmlWriter == null)
				OpenWriter();

			//
			// if the version has not been written out, add it to this element
			//
			if (m_currentCompoundVersion.Length > 0)
			{
				m_xmlWriter.WriteAttributeString(s_dataVersionName,m_currentCompoundVersion.ToString());
				m_currentCompoundVersion = string.Empty;
			}
			
			m_xmlWriter.WriteEndElement();
		}
		#endregion

		#region Reading Nodes
		public void StartGetValue(string name)
		{
			//
			// open the reader
			//
			if (m_xmlReader == null)
				OpenReader();

			//
			// error check
			//
			if (m_xmlReader.Name != QualifiedName(name))
				throw new SerializationException(SR.GetString("XmlElementUnexpected",
					m_xmlReader.Name,name,m_xmlReader.LineNumber,m_xmlReader.LinePosition));

			//
			// start processing the node elements, unless of course this node didn't have a terminating tag
			//
			if ( !m_xmlReader.IsEmptyElement )
				this.AdvanceToNextElement();
		}

		public void StopGetValue(string name)
		{
			//
			// open the reader
			//
			if (m_xmlReader == null)
				OpenReader();

			//
			// make sure we're on the right node
			//
			string searchKey = QualifiedName(name);
			while (m_xmlReader.Name != searchKey && !m_xmlReader.EOF)
				this.AdvanceToNextElement();

			//
			// we should only stop when we're on the ending element
			//
			if (m_xmlReader.Name != searchKey)
				throw new SerializationException(SR.GetString("XmlElementUnexpected",
					m_xmlReader.Name,name,m_xmlReader.LineNumber,m_xmlReader.LinePosition));

			//
			// once we've validated, advance past this element
			//
			this.AdvanceToNextElement();
		}
		#endregion

		#region AddValue
		//
		// AddValue primitive methods
		//
		#pragma warning disable 1591
		public void AddValue(string name, string value, bool asAttribute)
		{
			AddValue(name,(object)value,asAttribute,typeof(string));
		}
		#pragma warning restore 1591

		/// <summary>Reads a string from the input stream.</summary>
		public string GetString(string name)
		{
			return (string)GetValue(name,typeof(string));
		}

		#pragma warning disable 1591
		public void AddValue(string name, byte value, bool asAttribute)
		{
			AddValue(name,(object)value,asAttribute,typeof(byte));
		}
		#pragma warning restore 1591

		/// <summary>Reads a byte from the input stream.</summary>
		public byte GetByte(string name)
		{
			return (byte)GetValue(name,typeof(byte));
		}

		#pragma warning disable 1591
		public void AddValue(string name, short value, bool asAttribute)
		{
			AddValue(name,(object)value,asAttribute,typeof(short));
		}
		#pragma warning restore 1591

		/// <summary>Reads an Int16 from the input stream.</summary>
		public short GetInt16(string name)
		{
			return (short)GetValue(name,typeof(short));
		}

		#pragma warning disable 1591
		public void AddValue(string name, int value, bool asAttribute)
		{
			AddValue(name,(object)value,asAttribute,typeof(int));
		}
		#pragma warning restore 1591

		/// <summary>Reads an int from the input stream.</summary>
		public int GetInt32(string name)
		{
			return (int)GetValue(name,typeof(int));
		}

		#pragma warning disable 1591
		public void AddValue(string name, long value, bool asAttribute)
		{
			AddValue(name,(object)value,asAttribute,typeof(long));
		}
		#pragma warning restore 1591

		/// <summary>Reads a long from the input stream.</summary>
		public long GetInt64(string name)
		{
			return (long)GetValue(name,typeof(long));
		}

		#pragma warning disable 1591
		public void AddValue(string name, double value, bool asAttribute)
		{
			AddValue(name,(object)value,asAttribute,typeof(double));
		}
		#pragma warning restore 1591

		/// <summary>Reads a double from the input stream.</summary>
		public double GetDouble(string name)
		{
			return (double)GetValue(name,typeof(double));
		}

		#pragma warning disable 1591
		public void AddValue(string name, bool value, bool asAttribute)
		{				
			AddValue(name,Convert.ToString(value).ToLower(),asAttribute);
		}
		#pragma warning restore 1591

		/// <summary>Reads a bool from the input stream.</summary>
		public bool GetBoolean(string name)
		{
			return (bool)GetValue(name,typeof(bool));
		}

		#pragma warning disable 1591
		public void AddValue(string name, object value, bool asAttribute)
		{			
			AddValue(name,value,asAttribute,value == null ? typeof(object) : value.GetType());
		}

		public void AddValue(string name, object value, bool asAttribute, Type type)
		{
			//
			// validate that we can write to this serializer
			//
			if (m_xmlWriter == null)
				OpenWriter();

			object workingValue = value;

			//
			// attribute
			//
			if (asAttribute)
			{
				if (value == null)
				{
					m_xmlWriter.WriteAttributeString(CurrentNameSpacePrefix,name,null,string.Empty);
					return;
				}

				TypeConverter workingConverter = TypeDescriptor.GetConverter(workingValue.GetType());

				m_xmlWriter.WriteAttributeString(CurrentNameSpacePrefix,name,null,workingConverter.ConvertToInvariantString(workingValue));
				return;
			}

			//
			// write out the doc version if the conversion context was null
			//
			if (m_xmlWriter == null)
				OpenWriter();

			//
			// if the version has not been written out, add it to this element
			//
			if (m_currentCompoundVersion.Length > 0)
			{
				m_xmlWriter.WriteAttributeString(s_dataVersionName,m_currentCompoundVersion.ToString());
				m_currentCompoundVersion = string.Empty;
			}
			
			//
			// special case for System.Object and strings
			//
			if (type == typeof(object) && workingValue is string)
				workingValue = string.Format(@"""{0}""",workingValue);
			if (type == typeof(object) && workingValue is char)
				workingValue = string.Format(@"'{0}'",workingValue);
			
			//
			// get the type converter for this type (if this value is null then the converter will be)
			//
			TypeConverter converter = null;
			if (workingValue != null)
				converter = TypeDescriptor.GetConverter(workingValue.GetType());

			//
			// null
			//
			if (value == null)
			{
				this.WriteElementString(CurrentNameSpacePrefix,name,string.Empty);
				return;
			}

			//
			// Serializable
			//
			if (value is ISequenceSerializable)
			{
				((ISequenceSerializable)value).SerializedName = name;
				((ISequenceSerializable)value).GetObjectData(this,new StreamingContext(StreamingContextStates.All));
			}
			//
			// String representation
			//
			else if (ConversionSupported(converter,typeof(string)))
			{
				WriteElementString(CurrentNameSpacePrefix,name,converter.ConvertToInvariantString(workingValue));
			}
			//
			// Arrays
			//
			else if ((workingValue.GetType().IsArray) && workingValue.GetType().GetArrayRank() <= 2
				&& ConversionSupported(TypeDescriptor.GetConverter(workingValue.GetType().GetElementType()),typeof(string)))
			{
				WriteArrayValue(value);
			}
			//
			// SoapFormatter representation
			//
			else if (workingValue.GetType().IsSerializable)
			{
				WriteElementString(CurrentNameSpacePrefix,name,BuildSoapXml(workingValue));
			}
			//
			// everything else is handled
			//
			else
				throw new SerializationException(SR.GetString("ValueUnserializable", name));
		}

		private void WriteElementString(string prefix, string name, string stringValue)
		{
			//
			// validate that we can write to this serializer
			//
			if (m_xmlWriter == null)
				OpenWriter();

			// good for elements with content
			if (name.Length > 0)
			{
				if (prefix.Length > 0)
				{
					//
					// In the xml writer, the WriteElementString method has no equivelent with a namespace
					// and a prefix; therefore we had to make up our own.
					//
					m_xmlWriter.WriteStartElement(prefix,name,null);
					m_xmlWriter.WriteString(stringValue);
					m_xmlWriter.WriteEndElement();
				}
				else
					m_xmlWriter.WriteElementString(name,stringValue);
			}
			// good for arrays
			else
				m_xmlWriter.WriteString(stringValue);
		}

		public void WriteArrayValue(object value)
		{
			//
			// validate array
			//
			Array workingArray = value as Array;
			if (workingArray == null)
				return;

			//
			// validate array type
			//
			Type workingArrayType = value.GetType().GetElementType();
			if (workingArrayType == null)
				return;
			TypeConverter workingConverter = TypeDescriptor.GetConverter(workingArrayType);
			if (workingConverter == null)
				return;
			if (!workingConverter.CanConvertTo(typeof(string)) ||
				!workingConverter.CanConvertFrom(typeof(string)))
				return;

			foreach (object val in workingArray)
			{
				m_xmlWriter.WriteStartElement(s_valueElement);
				m_xmlWriter.WriteString(workingConverter.ConvertToInvariantString(val));
				m_xmlWriter.WriteEndElement();
			}
		}
			
		private string BuildSoapXml(object value)
		{
			object workingValue = value;

			//
			// format the soap object into our string
			//
			SoapFormatter serializer = new SoapFormatter();

			MemoryStream memoryStream = new MemoryStream();
			serializer.Serialize(memoryStream,workingValue);

			int size = (int)memoryStream.Length;
			byte[] buffer = new byte[size];

			memoryStream.Seek(0,SeekOrigin.Begin);
			memoryStream.Read(buffer,0,size);
			memoryStream.Close();

			return Encoding.UTF8.GetString(buffer);
		}

		#endregion

		#region GetValue
		/// <summary>
		/// get a value and pass the type.  The type is important to support objects whose backing store
		/// is an XmlAttrubute.  If the type is null, then we will try and pull the type out of the attributes.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public object GetValue(string name, Type type)
		{
			return GetValue(name,type,null);
		}

		/// <summary>
		/// If there is a need to retrieve different enum names from a string, but to serialize them using their
		/// default name, alternateEnumNames can be used to pass an alternate mapping between enum names in the strings
		/// and the actual enum types. For example, if a enum's names in a configuration have changed from ValueA to ReallyANewValueForA
		/// then alternateEnum names can be passed to have ValueA map to a ReallyANewValueForA enum type. The original string
		/// will then not be overwritten.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <param name="alternateEnumNames"></param>
		/// <returns></returns>
		public object GetValue(string name, Type type, SortedList alternateEnumNames)
		{
			//
			// get the qualified name and validate requirements
			//
			string qualifiedName = QualifiedName(name);

			if (m_xmlReader == null)
				OpenReader();

			bool valueIsAttribute = false;
			string assemblyQualifiedType = string.Empty;
			
			if (name.Length > 0)
			{
				if (m_xmlReader.Name == qualifiedName)
				{
					if (m_xmlReader.MoveToAttribute("type"))
					{
						assemblyQualifiedType = m_xmlReader.GetAttribute("type");
						m_xmlReader.MoveToElement();
					}
				}
				else if (m_xmlReader.MoveToAttribute(qualifiedName))
					valueIsAttribute = true;
				else
					throw new SerializationException(SR.GetString("XmlNodeNotFound",name,m_xmlReader.LineNumber,m_xmlReader.LinePosition));
			}


			//
			// get the value and return
			//
			object workingValue = null;
			string workingText = string.Empty;
			bool workingIsEmpty = m_xmlReader.IsEmptyElement;

			//
			// this is an optomization to skip primitives which are empty
			//
			if (workingIsEmpty && name.Length == 0)
			{
				if (type == typeof(string))
					return string.Empty;
				return null;
			}

			//
			// try a valid type conversion first if one is defined
			//
			if (type != null && type != typeof(object))
			{
				//
				// get the converter
				//
				TypeConverter workingConverter = TypeDescriptor.GetConverter(type);

				//
				// conversion supported
				//
				if (workingConverter != null)
				{
					//
					// string representation
					//
					if (workingConverter.CanConvertFrom(typeof(string)))
					{
						//
						// if this is an attribute, we can just pull it out; otherwise, we need to 
						// move to the value
						//
						if (valueIsAttribute)
							workingText = m_xmlReader.GetAttribute(qualifiedName);
						else
							workingText = m_xmlReader.ReadString();
						
						//
						// finally set the value to it
						//
						if (type == typeof(string))
							workingValue = workingText;
						else if (workingText != null && workingText.Length > 0)
						{
							try
							{
								//
								// process the enum name first
								//
								if (alternateEnumNames != null && alternateEnumNames.Contains(workingText))
									workingValue = alternateEnumNames[workingText];
								else
									workingValue = workingConverter.ConvertFromInvariantString(workingText);
							}
							catch (Exception e)
							{
								throw new XmlException(SR.GetString("XmlElementReadError",
																	name,m_xmlReader.LineNumber,m_xmlReader.LinePosition),e);
							}
						}
					}
					//
					// Soap
					//
					else
					{
						//
						// ISequenceSerializable
						//
						workingValue = GetISequenceSerializableValue(name,type,assemblyQualifiedType);

						//
						// obtain soap value
						//
						if ( workingValue == null )
						{
							object soapValue = GetSoapValue(name,type,m_xmlReader.ReadString());

							//
							// convert the soap value to the type
							//
							if (soapValue != null)
							{
								//
								// exact match
								//
								if (type == soapValue.GetType())
									workingValue = soapValue;

								//
								// type conversion
								//
								else
								{
									try
									{
										workingValue = workingConverter.ConvertFrom(soapValue);
									}
									catch (Exception e)
									{
										throw new SerializationException(SR.GetString("XmlSoapConvertError",name,type.FullName),e);
									}
								}
							}
						}
					}
				}

				//
				// if there was no valid conversion, this is an invalid cast
				//
				if (workingValue == null && !workingIsEmpty)
					throw new InvalidCastException(SR.GetString("XmlTypeConvertError",
															name,type.Name,m_xmlReader.LineNumber,m_xmlReader.LinePosition));
			}
			//
			// for type null or object, we need to parse the string value since the xml file does not specify it
			// note : this feature does not need to support enums and is only used by configuration
			//
			else
			{
				//
				// read the string value of the contained element
				//
				string stringValue = m_xmlReader.ReadString();
				if (stringValue.Length > 0)
				{
					workingValue = ParsePrimitive(stringValue);
				}
			}
						

			//
			// move to the next element if this node is on the value (skip empty nodes, unless they're definitions or
			// we didn't have a value)
			//
			if (m_xmlReader.NodeType == XmlNodeType.Attribute)
				m_xmlReader.MoveToElement();
			else if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == qualifiedName)
				this.AdvanceToNextElement();
			else if (workingIsEmpty && m_xmlReader.Name == qualifiedName && !(workingValue is Definition))
				this.AdvanceToNextElement();

			return workingValue;
		}

		/// <summary>
		/// Attempts to create an ISequenceSerializable instance given the type name or the type itself. The
		/// requested type will be checked to be assignable to an ISequenceSerializable type. If the type
		/// name and type are not matched up, the type name will be used. This allows for improved type conversion
		/// and versioning for Definition and Activity types.
		/// </summary>
		/// <param name="name">The name of the element being retrieved</param>
		/// <param name="requestedType">The requested type of the ISequenceSerializable object to be deserialized. This
		/// type or any child based on this type can be used.</param>
		/// <param name="runtimeTypeId">The type id of the type requested. This type id can be used to override the requested type
		/// to be able to store and maintain child definition types.</param>
		/// <returns>An ISequenceSerializable object instance or null if requestedType is not assignable from ISequenceSerializable
		/// or if runtimeTypeId does not match an ISequenceSerializable type.</returns>
		private object GetISequenceSerializableValue(string name, Type requestedType, string runtimeTypeId)
		{
			//
			// can't do much without a type
			//
			if (requestedType == null)
				return null;

			//
			// must support ISequenceSerializable
			//
			if ( requestedType.GetInterface(typeof(ISequenceSerializable).FullName) == null )
				return null;
				
			//
			// if there is a valid runtime id, see if we can override the requested type
			//
			if ( runtimeTypeId != null && runtimeTypeId.Length > 0 )
			{
				SequenceContentKind runtimeKind = SequenceHost.FindSequenceContentKindByRuntimeId(runtimeTypeId);
				if (runtimeKind != null)
				{
					Type runtimeType = SequenceDefinition.GetType(runtimeKind.DefinitionTypeId);
					if (runtimeType != null)
						if ( runtimeType.IsSubclassOf(requestedType) )
							requestedType = runtimeType;
				}
			}
			
			//
			// create an object of this type 
			//
			object workingValue = null;
			if ( (workingValue = Activator.CreateInstance(requestedType)) != null)
			{
				//
				// validate that this is a valid ISequenceSerializable object
				//
				if (workingValue is ISequenceSerializable)
				{
					//
					// restore the object's state from the xml stream
					//
					try
					{
						((ISequenceSerializable)workingValue).SerializedName = name;
						((ISequenceSerializable)workingValue).SetObjectData(this,new StreamingContext(StreamingContextStates.All));
					}
					catch (Exception e)
					{
						throw new XmlException(SR.GetString("XmlElementReadError",
							name,m_xmlReader.LineNumber,m_xmlReader.LinePosition),e);
					}
				}
				// At this point, the workingValue is not an object type we know how to deal with.
				else
					workingValue = null;
			}

			return workingValue;
		}

		/// <summary>
		/// Deserializes a soap xml element and returns the associate object.
		/// </summary>
		/// <param name="name">Name used for error reporting</param>
		/// <param name="type">The declared type, which limits the types the text may hold</param>
		/// <param name="stringValue">Text to deserialize</param>
		/// <returns>The associated object</returns>
		private object GetSoapValue(string name, Type type, string stringValue)
		{
			object soapValue = null;
			
			//
			// prepare for soap deserialization
			//
			SoapFormatter deserializer = new SoapFormatter();
			deserializer.Binder = new DeclaredTypeBinder(type);
				
			using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(stringValue)))
			{

				//
				// deserialize
				//
				try
				{
					soapValue = deserializer.Deserialize(memoryStream);
				}
				catch (Exception e)
				{
					throw new XmlException(SR.GetString("XmlSoapReadError",name,m_xmlReader.LineNumber,m_xmlReader.LinePosition),e);
				}
			}

			return soapValue;
		}

		/// <summary>
		/// Retrieves an array who's element types are simple and do not require nested xml.
		/// </summary>
		/// <param name="name">The name of the element in the xml file</param>
		/// <param name="arrayType">The array type requested</param>
		/// <param name="dimensionLengths">The array lengths describing the entire size of the array.</param>
		/// <returns></returns>
		public object GetSimpleArrayValue(string name, Type arrayType, int[] dimensionLengths)
		{
			//
			// validate array type
			//
			if (arrayType == null || !arrayType.IsArray ||
				arrayType.GetArrayRank() > 2 ||
				dimensionLengths == null || dimensionLengths.Length > 2)
				return null;
			Type elementType = arrayType.GetElementType();
			if (elementType == null)
				return null;

			TypeConverter elementConverter = TypeDescriptor.GetConverter(elementType);
			if (elementConverter == null)
				return null;

			//
			// create the array
			//
			Array workingArray = Array.CreateInstance(elementType,dimensionLengths);

			//
			// handle empty arrays
			//
			if (m_xmlReader.IsEmptyElement)
			{
				if (dimensionLengths[0] == 0)
					return workingArray;
				throw new SerializationException(SR.GetString("XmlNodeNotFound",s_valueElement,m_xmlReader.LineNumber,m_xmlReader.LinePosition));
			}

			//
			// fill the array
			//
			for (int index = 0; index < dimensionLengths[0]; index++)
			{
				if (dimensionLengths.Length == 2)
				{
					for (int inner = 0; inner < dimensionLengths[1]; inner++)
						workingArray.SetValue(GetArrayElementValue(elementConverter,elementType),index,inner);
				}
				else
					workingArray.SetValue(GetArrayElementValue(elementConverter,elementType),index);
			}
			return workingArray;
		}
		#pragma warning restore 1591

		/// <summary>
		/// Processes a valid element within a TypedValues section and returns its value
		/// </summary>
		/// <param name="elementConverter">The converter for stringizing the element value</param>
		/// <param name="elementType">The type defining the converter</param>
		/// <returns></returns>
		private object GetArrayElementValue(TypeConverter elementConverter, Type elementType)
		{
			//
			// validate this is a value section
			//
			object workingValue = null;
			if (m_xmlReader.NodeType == XmlNodeType.Element &&
				m_xmlReader.Name == s_valueElement)
			{
				//
				// empty element indicates a null value
				//
				if (m_xmlReader.IsEmptyElement)
				{
					workingValue = Activator.CreateInstance(elementType);
					this.AdvanceToNextElement();
				}
				//
				// convert the element value
				//
				else
				{
					workingValue = elementConverter.ConvertFromInvariantString(m_xmlReader.ReadString());
					this.AdvanceToNextElement();
				}
			}
			//
			// an unexpected element type was in the valuse section
			//
			else
				throw new SerializationException(SR.GetString("XmlElementUnexpected",
					m_xmlReader.Name,s_valueElement,m_xmlReader.LineNumber,m_xmlReader.LinePosition));

			return workingValue;
		}

		private void AdvanceToNextElement()
		{
			m_xmlReader.Read();
			m_xmlReader.MoveToContent();
			
			//
			// all elements reset the compound version
			//
			ResetCompoundVersion();
		}

		#endregion

		#region DataContent
		/// <summary>Gets or sets the full class name to be written.<b>(WARNING) This is used internally only.</b></summary>
		public string FullTypeName
		{
			get {return m_fullTypeName;}
			set {m_fullTypeName = value;}
		}

		/// <summary>Gets or sets the assembly string to be written.<b>(WARNING) This is used internally only.</b></summary>
		public string AssemblyName
		{
			get {return m_assemblyName;}
			set {m_assemblyName = value;}
		}

		public void SetType (Type type)
		{
			m_fullTypeName = type.FullName;
			m_assemblyName = type.Assembly.FullName;
		}
		#endregion

		#region NameSpaces
		/// <summary>Writes a namespace declaration with the given prefix on the current element.</summary>
		/// <param name="prefix">Prefix of the namespace.</param>
		/// <param name="nameSpace">Namespace to declare.</param>
		public void AddNameSpace(string prefix, string nameSpace)
		{
			//
			// validate xml writer
			//
			if (m_xmlWriter == null)
				OpenWriter();

			//
			// write out the prefix
			//
			m_xmlWriter.WriteAttributeString(s_xmlnsName, prefix, null, nameSpace);
		}

		public void SetNameSpace(string prefix)
		{
			m_currentNameSpaceIndex++;
			m_nameSpaceStack.Add(prefix);
		}

		/// <summary>Removes the current namespace for this serializer.</summary>
		/// <param name="prefix">Namespace prefix to clear.</param>
		public void ClearNameSpace(string prefix)
		{
			string currentPrefix = (string)m_nameSpaceStack[m_currentNameSpaceIndex];
			
			if (currentPrefix != prefix)
				throw new SerializationException(SR.GetString("XmlClearNameSpacePrefixMismatch",prefix,currentPrefix));

			
			m_nameSpaceStack.RemoveAt(m_currentNameSpaceIndex--);
		}

		public string CurrentNameSpacePrefix
		{
			get
			{
				if (m_currentNameSpaceIndex == -1)
					return string.Empty;

				return (string)m_nameSpaceStack[m_currentNameSpaceIndex];
			}
		}

		public string QualifiedName(string name)
		{
			return ((CurrentNameSpacePrefix.Length > 0) ? CurrentNameSpacePrefix + ":" + name : name);
		}
		#endregion

		#region Serializability
		/// <summary>
		/// Determines if the object is serializable, by TMFramework serialization rules.  Strings and primitive types have 
		/// a Convert.ToString equivelent type, so they included in this check.  If the object can't be converted to a 
		/// string, SerializationInfo will be queried as a backup.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsSerializable(object value)
		{
			//
			// the value isn't serializable if its null
			//
			if ( value == null )
				return false;

			//
			// is the value serializable through the converter, or if its marked as serializable
			//
			Type type = value.GetType();

			TypeConverter converter = TypeDescriptor.GetConverter(value);
			return (ConversionSupported(converter,typeof(string)) || type.IsSerializable);
		}

		private static bool ConversionSupported(TypeConverter converter, Type conversionType)
		{
			if ( converter == null || conversionType == null )
				return false;
			
			return ( converter.CanConvertFrom(conversionType) && converter.CanConvertTo(conversionType) );
		}
		#endregion

		#region Versioning
		/// <summary>Resets the compound version to evaluate again.  This should be called after all the information has been
		/// read from the file</summary>
		private void ResetCompoundVersion()
		{
			//
			// reset offset
			//
			m_currentCompoundVersion = string.Empty;
			m_currentCompoundVersionIndex = 0;
		}
		#pragma warning restore 1591

		/// <summary>
		/// This method returns the version from the m_currentCompoundVersion. m_currentCompoundVersion 
		/// contains a string with all the versions of the definition and its children, each separated by a ":".  
		/// This method reads the next version
		/// </summary>
		/// <returns>-1 if a version cannot be determined, otherwise the version of a child definition or
		/// definition being serialized.</returns>
		private int PopVersionFromCompoundVersion(string typeId)
		{
			//
			// validate the compound version
			//
			if (m_currentCompoundVersion == null ||
				m_currentCompoundVersion.Length == m_currentCompoundVersionIndex)
				return -1;

			//
			// parse the compound version
			//
			string nextVersionString;
			try
			{
				//
				// pop the next version
				//
				string compoundVersionSubstring = m_currentCompoundVersion.Substring(m_currentCompoundVersionIndex);
				int next = compoundVersionSubstring.IndexOf(":");
				
				if (next > 0)
				{
					nextVersionString = compoundVersionSubstring.Substring(0,next);
					m_currentCompoundVersionIndex += next + 1;
				}
				else
				{
					nextVersionString = compoundVersionSubstring;
					m_currentCompoundVersionIndex = m_currentCompoundVersion.Length;
				}

				//
				// convert the string to an int
				//
				TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(int));
				int version = (int)intConverter.ConvertFromInvariantString(nextVersionString);

				//
				// validate versioning
				//
				object docVersion = m_docVersions[typeId];
				
				if (docVersion == null)
					m_docVersions.Add(typeId,version);
				else if ((int)docVersion != version)
					throw new SerializationException(SR.GetString("XmlTypeVersionMismatch",
						version,m_xmlReader.LineNumber,m_xmlReader.LinePosition,typeId));

				//
				// return the version
				//
				return version;
			}
			catch (Exception)
			{
				m_currentCompoundVersion = string.Empty;
			}

			//
			// if we got to here, there was an error; return -1
			//
			return -1;
		}

		/// <summary>Gets the data version that the serialized object was writen using.</summary>
		public int GetDataVersion(string typeId)
		{
			//
			// looking in compound version takes precedence (versions are constantly changing here)
			//
			int version = PopVersionFromCompoundVersion(typeId);
			
			if (version >= 0)
				return version;
			
			//
			// a version has already been determined, this is a simple error check
			//
			object docVersion = m_docVersions[typeId];
			if (docVersion != null)
				return (int)docVersion;

			//
			// if this is the first time version for this typeId has been needed
			// fill the compound version to check again
			//
			if (m_currentCompoundVersionIndex == 0)
			{
				//
				// open the reader
				//
				if (m_xmlReader == null)
					OpenReader();

				m_currentCompoundVersion = m_xmlReader.GetAttribute(s_dataVersionName);
				m_currentCompoundVersionIndex = 0;
				
				m_xmlReader.MoveToElement();

				//
				// reset the compound version to empty if we don't find one
				//
				if (m_currentCompoundVersion == null || m_currentCompoundVersion.Length == 0)
					return -1;
			}

			//
			// try to get the version again
			//
			return PopVersionFromCompoundVersion(typeId);
		}

		/// <summary>
		/// Sets the compound or single typeId version for an object.  If the 
		/// type already has an associated version, only return the version 
		/// </summary>
		public void SetDataVersion(string typeId, int version)
		{
			//
			// if the version is already defined for this typeid, then don't write it
			//
			bool versionWritten = m_docVersions[typeId] != null;
			if (versionWritten && m_currentCompoundVersion.Length == 0)
				return;
			
			//
			// if there has been a version added already, then add this one to it
			//
			if (m_currentCompoundVersion.Length > 0)
				m_currentCompoundVersion = string.Format("{0}:{1}",m_currentCompoundVersion,version);
			//
			// else start a new version collection only if this compound version was never defined
			//
			else if (!versionWritten)
				m_currentCompoundVersion = version.ToString();

			//
			// add the version in the hashtable if this is the first time its been added
			//
			if (!versionWritten)
				m_docVersions.Add(typeId,version);
		}
		#endregion

		#region General

		/// <summary>used to determine if a node has been written out before</summary>
		public bool Contains(string name)
		{
			//
			// get the qualified name and make sure our file I/O has been opened.
			//
			string qualifiedName = QualifiedName(name);

			if (m_xmlReader == null)
				OpenReader();

			//
			// determine if this name already exists and return the result
			//
			if (m_xmlReader.Name == qualifiedName)
				return true;

			if (m_xmlReader.MoveToAttribute(qualifiedName))
			{
				m_xmlReader.MoveToElement();
				return true;
			}

			//
			// default falure if the element or attribute name cannot be found
			//
			return false;
		}
		#endregion

		#region Primitive Parsing

		public static object ParsePrimitive(string expression)
		{
			//
			// foreach type of primitive, create a regular expression for it. For example, (export const string strName= "some string")
			// would match description.  After a match is determined, convert it into that type and return the value
			//
			Match primitiveMatch = s_charRegex.Match(expression);
			if (primitiveMatch.Success)
				return primitiveMatch.Groups["search"].Value[0];

			primitiveMatch = s_stringRegex.Match(expression);
			if (primitiveMatch.Success)
				return primitiveMatch.Groups["search"].Value;

			//
			// an integer should be parsed as a numeric type. Start with byte and work up to an int16, int32, or int64 as needed.
			// after a match, box the result into type Object to return it
			//
			primitiveMatch = s_intRegex.Match(expression);
			if (primitiveMatch.Success)
			{
				string integerString = primitiveMatch.Groups["search"].Value;
				long integerNumber = Convert.ToInt64(integerString);
				if (integerNumber >= (long)Byte.MinValue &&
					integerNumber <= (long)Byte.MaxValue)
					return (byte)integerNumber;
				else if (integerNumber >= (long)Int16.MinValue &&
						 integerNumber <= (long)Int16.MaxValue)
					return (Int16)integerNumber;
				else if (integerNumber >= (long)Int32.MinValue &&
					 	 integerNumber <= (long)Int32.MaxValue)
					return (Int32)integerNumber;
 				return integerNumber;
			}

			//
			// a real should be parsed as a single or double type. If it matches both, single is returned.
			// box the result into type Object to return it
			//
			primitiveMatch = s_realRegex.Match(expression);
			if (primitiveMatch.Success)
			{
				double realNumber = Convert.ToDouble(primitiveMatch.Groups["search"].Value, System.Globalization.CultureInfo.InvariantCulture);
				if (realNumber >= (double)Single.MinValue &&
					realNumber <= (double)Single.MaxValue)
					return (float)realNumber;
				return realNumber;
			}

			primitiveMatch = s_boolRegex.Match(expression);
			if (primitiveMatch.Success)
				return Convert.ToBoolean(primitiveMatch.Groups["search"].Value);

			//
			// just return the string if we didn't find anything here already
			//
			return expression;
		}
		#endregion
	}
}
