using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	[TypeConverter(typeof(ElementConverter))]
	public class ElementValue : NamedDefinition, ISequenceSerializable, IUndo, IValidatable
	{
		#region Public Members

		public override String ToString()
		{
			string temp = String.Empty;

			if(Kind == TextKind.StringLiteral || Kind == TextKind.Reference)
			{
				// References come back with a leading @, literals as text, and any other kind
				// shows the type id. All three are shortened for display.
				temp = Text;
			}
			else
			{
				temp = TypeId;
			}

			return TruncateSummary(temp);
		}

		/// <summary>
		/// Copies this structure to another structure
		/// </summary>
		/// <param name="destination"></param>
		public void CopyTo(ElementValue destination)
		{
            // no deep copy necessary, just take values not undoable...
           if(destination == null)
               return;

           // Undo is switched off so copying the state is not recorded as an undoable edit. The
           // destination gets this instance's flag at the end.
           destination.AllowUndo = false;

           // make a new serializer
           MemoryStream destinationStream = new MemoryStream();

           SequenceSerializer destinationSerializer =
                  new SequenceSerializer(destinationStream);

           // put all the contents of us into the new stream
           StreamingContext theContext = new StreamingContext(StreamingContextStates.All);

           // This value's state is written to a memory stream and then read back into the
           // destination, so the copy goes through the serializer.
           GetObjectData(destinationSerializer, theContext);
           destinationSerializer.Flush();

           destinationStream.Seek(0, SeekOrigin.Begin);

           // read the data from the serializer into the other definition,
           // using our "SerializedName" since the data is self-contained

           string realName = destination.SerializedName;
           // The destination takes this object's serialized name while reading, so the stream's
           // contents match on read. Its own name is put back afterwards.
           destination.SerializedName = SerializedName;
           destination.SetObjectData(destinationSerializer, theContext);
           destination.SerializedName = realName;        
                
           destinationSerializer.Close();

			  destination.AllowUndo = AllowUndo;
		}
		/// <summary>
		/// Set the element value to the specified reference
		/// </summary>
		/// <param name="seqDefinition">the context, if necessary, null if not</param>
		/// <param name="name">the name of the reference</param>
		/// <param name="refDirection">the direction of the reference or none if not applicable</param>
		/// <exception cref="ArgumentException">argument exception</exception>
      public void SetReference(SequenceDefinition seqDefinition, string name, ReferenceDirection refDirection)
      {
			// Assigning the same reference name again returns early, so no undo action or change
			// event is produced.
			if(Kind == TextKind.Reference && m_value != null && m_value.ToString() == name)
				return;

			// validates by going up sequence tree
			if(seqDefinition != null && AllowReferenceValidation)
				seqDefinition.Builder.ValidateReference(this, name, SequenceDefinition.GetType(TypeId), refDirection);

			if(AllowUndo)
			{
				RegisterUndoAction(new SerializedUndoAction(this, "value"));
			}

			m_kind = TextKind.Reference;
			m_value = name;

			// fill in the TypeId if it does not exist and we have a reference
			if(TypeId == null || TypeId.Length == 0)
			{
				// attempt to locate the named definition
				if(Builder != null)
				{
					NamedDefinition reference = Builder.FindReferenceHostObjectDefinition(this, name);

					if(reference != null)
					{
						// When the type id is empty, it is taken from the referenced definition,
						// if one is found.
						TypeId = reference.TypeId;
						m_kind = TextKind.Reference;
						m_value = name;
					}
				}
			}

			RaiseDefinitionChangeEvent();
		}
		#region TypeId
		[Browsable(true)]
		public override string TypeId
		{
			get
			{
				return base.TypeId;
			}
			set
			{
    
				// An unchanged type id returns early and keeps the current value. Any other type
				// resets the value.
				if(value == base.TypeId)
					return;

				// if the new typeId is different than that of the existing type being contained,
				// we should alter the Literal to reflect a default initial value of the new type.
				// If the new Type Identifier does not describe a simple type, then set the
				// value to null...

        // we need to communicate this type (to the text property) without saving state
        // furthermore, we need to set the value to a default value for that type.
        m_elementType = SequenceDefinition.GetType(value);

        if(m_elementType != null && 
          (this.m_elementType.IsPrimitive || m_elementType == typeof(string)))
        {
            // treat like a primitive
            object newValue = null;
            // Strings start as an empty string and other primitives as their default, for example
            // 0 for Int32 and false for Boolean.
            if(m_elementType == typeof(string))
                newValue = String.Empty; // initialize to empty string
            else
                newValue = Activator.CreateInstance(this.m_elementType);

            // kind might be NullValue if newValue is null
            if(newValue == null)
            {
                m_kind = TextKind.NullValue;
                m_value = null;
            }
            else
            {
                m_kind = TextKind.StringLiteral;
                m_value = newValue;
            }
        }
        else if(this.m_elementType != null && this.m_elementType.IsSubclassOf(typeof(Enum)))
        {
            // treat like an enum, so that we can set it to some initial enum value by default
            Array values = Enum.GetValues(this.m_elementType);

            // let us set it to the first value
            if(values != null && values.Length > 0)
            {
                // Enums start at the first value from Enum.GetValues. An enum with no members
                // keeps its previous value and kind.
                m_value = values.GetValue(0);
                m_kind = TextKind.StringLiteral;
            }
        }
        else
        {
            m_kind = TextKind.NullValue;
				    m_value = null;
        }
    
				// The base type id is set last. While the block above runs, base.TypeId still
				// holds the old type.
				base.TypeId = value;
			}
		}
		#endregion
        [Browsable(false)]
        public override string Name
        {
          get
          {
            return base.Name;
          }
          set
          {
            base.Name = value;
          }
        }

		/// <summary>
		/// Comment is not available to this class
		/// </summary>
		[Browsable(false)]
		public override string Comment
		{
			get
			{
				return string.Empty;
			}
			set
			{
				// no data
			}
		}

		/// <summary>
		/// Indicates that the converter given by type converter can convert to and from
		/// the given conversion type
		/// </summary>
		/// <param name="converter">the converter</param>
		/// <param name="conversionType">the path to and from for conversion</param>
		/// <returns>true if the converter's TypeConverter supports both directions</returns>
		private bool ConversionSupported(TypeConverter converter, Type conversionType)
		{
			if(converter == null || conversionType == null)
				return false;

			// Both directions must be supported. A converter that can only format to a string
			// gives empty text.
			if(!converter.CanConvertFrom(conversionType))
				return false;

			if(!converter.CanConvertTo(conversionType))
				return false;

			return true;
		}

		#region Text
		public string Text
		{
			get
			{
				if(Kind == TextKind.Reference)
				{
					// then we are referring to an item by name
				   if(m_value is string)
					  return String.Format("@{0}", (string)m_value);

               // A Reference kind whose value is null, or is not a string, throws instead of
               // returning text.
               if(m_value == null)
					  throw new ArgumentException(SR.GetString("ReferenceNameMissing"));
				   else
					  throw new ArgumentException(SR.GetString("ValueTextExpected"));
				}
				else if(Kind == TextKind.StringLiteral && m_value != null)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(m_value);
					if(ConversionSupported(converter, typeof(string)))
						return converter.ConvertToString(null, m_value);
					else 
						return String.Empty;
				}
				else
					return String.Empty;
			}
			set
			{
				// allow setting only from the string
				SetValueFromText(value, this.TypeId);
			}
		}
    
		public void SetValueFromText(string text, string hintTypeId)
		{
			string refName = String.Empty;

			if ((null != text))
			{
				// Null text is treated as an empty string, so it gives a literal converted from
				// empty text.
				refName = text.Trim();
			}
        
			if(IsReference(refName))
			{
				// it is a reference, not a string literal
				// remove the leading @
				refName = refName.Substring(1);

				// Assigning the same reference again does nothing, so no undo action or event is
				// produced.
				if(Kind == TextKind.Reference && m_value != null && m_value.ToString() == refName)
					return;

				// Runs before the undo action is recorded and the state changes, so a failed check
				// leaves the value as it was.
				ValidateReference(refName);

				if(AllowUndo)
				{
					RegisterUndoAction(new SerializedUndoAction(this, "value"));
				}

				m_kind = TextKind.Reference;
				m_value = refName;
			}
			else
			{
				// it's a plain expression, with no '@'. In this case, we expect
				// a regular string that is valid to assign to our TypeId property,
				// or a literal value...

				if(Kind == TextKind.StringLiteral && m_value != null && Text == refName)
					return; // up-to-date

				if (hintTypeId == null || hintTypeId.Length == 0)
				{
					hintTypeId = TypeId; // use own type Id
				}
				else
				{
					ValidateTypeId(hintTypeId); // hintTypeId is not null/zero length, so validate it now...
				}

				// Parsing happens before any undo action is recorded or state changes, so bad text
				// throws and leaves the value unchanged.
				object newValue = GetLiteralValue(refName, hintTypeId, TextKind.StringLiteral);

				if(AllowUndo)
				{
					RegisterUndoAction(new SerializedUndoAction(this, "value"));
				}

				m_kind = TextKind.StringLiteral;
				m_value = newValue;
			}

			RaiseDefinitionChangeEvent();
		}

    
		private object GetLiteralValue(string literalString, string typeId, TextKind kind)
		{
			// common routine to translate literal strings to object literal values that are appropriately
			// typed. This will determine what type id by converting "typeId" to a type.  The type could
			// be a primitive, a string, an enum, or an object.
        
			Type newType = SequenceDefinition.GetType(typeId);

			if(newType == null)
				throw new ArgumentException(SR.GetString("TypeIdInvalid", typeId));

			object value = null;

			switch(kind)
			{
				case TextKind.StringLiteral:
				{
					// Use a TypeConverter to convert the typeId to a concrete .NET type.
					TypeConverter converter = TypeDescriptor.GetConverter(newType);
					// Only a type whose converter reads strings can hold a literal. For example,
					// "5" with an Int32 type id gives the boxed value 5.
					if(converter.CanConvertFrom(typeof(String)))
					{
						value = converter.ConvertFromString(null, literalString);
						// put it back to ASSURE no structural difference...
						converter.ConvertToString(null, value);
					}
					else
					{
					   throw new ArgumentException(SR.GetString("ValueCannotBeLiteral"));
					}
				}
				break;
				case TextKind.Reference:
				{
					value = literalString;
				}
				break;
				case TextKind.XMLSerial:
				{
					SoapFormatter formatter = new SoapFormatter();
					formatter.Binder = new DeclaredTypeBinder(newType);

					using(MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(literalString)))
					{
						try
						{
							value = formatter.Deserialize(stream);
						}
						catch(Exception ex)
						{
						  // Any SOAP deserialization failure is rethrown as an ArgumentException
						  // that keeps the original exception as its inner exception.
						  throw new ArgumentException(SR.GetString("ValueErrorInSoapText"), ex);
						}
					}
				}
				break;
				case TextKind.NullValue:
				break;
				default:
				{
					throw new ArgumentException(SR.GetString("ValueKindUnsupported", m_kind));
				}
			}

			return value;
		}
		#endregion

		public static bool IsReference(string text)
		{
			if(text == null)
				return false;

			text = text.Trim();

			// Leading whitespace is ignored, so " @x" counts as a reference, while an empty or
			// all-whitespace string does not.
			return (text.Length > 0) && (text[0] == '@');
		}

		public object GetValue()
		{
			if(Kind==TextKind.Reference)
				return m_value;

			// force the new type on this
			if(m_value != null && m_value.GetType() != m_elementType)
			{
				// A stored value of some other type, such as a string from loading, is converted
				// to the type given by the type id. If conversion fails, the unconverted value is
				// kept.
				m_elementType = SequenceDefinition.GetType(TypeId);
				try
				{
					TypeConverter converter = TypeDescriptor.GetConverter(m_elementType);
					if(converter != null)
					{
						m_value = converter.ConvertFrom(m_value);
					}
				}
				catch(Exception)
				{
				}
			}

			return m_value;
		}

		public void SetValue(object value)
		{
			// set the element value, setting or leaving kind alone.  Does not allow setting value to
			// a Reference, as then it would be inappropriate without the full name.
        
			// we will do nothing if we are already the given value...

			if(this.m_value == value)
				return;

			// We cant just check for ReferenceEquals above since in the 
			// case that value is a primitive type ie Int32, a new object 
			// is created each time the we get the "value" property of
			// a Value definition...

			// The Equals method is overridden for primitive types and will
			// check for value equality regardless if the objects being 
			// compared are being compared by reference or by value.
			// This will ensure that we never register an undo action if 
			// this value is equal to what it already was...
        
			if (null != value)
			{
				if(null != this.m_value)
				{
					// Equals comparison catches boxed primitives that are equal but are different
					// objects, so no undo action is recorded for them.
					if(value.Equals(this.m_value) == true)
						return; // no change here.												
				}
			}

			// allow user to set the value to null
        if(value == null)
        {
            if(AllowUndo)
            {
                RegisterUndoAction(new SerializedUndoAction(this, "value"));
            }
 
            m_kind = TextKind.NullValue;
            m_value = null;
            RaiseDefinitionChangeEvent();
            return;
        }
     
			// determine if the object passed in is assignable to the Type that we are currently
			// boxing.  Throw an exception if we receive a value that is not of a type that can
			// be assigned to the Type we currently Box.  We do not do type checking (except while
			// validating) if there is no typeId defined for our type...

			Type elementType = value.GetType();

			// default for the new Kind, since we create the new value...
			TextKind theKind = TextKind.StringLiteral;

         
			// The type is checked only when both a type id and a resolved element type exist.
			// Otherwise any type is accepted, and the type id is filled in from the value below.
			if((TypeId != null && TypeId.Length > 0) && m_elementType != null)
			{
				if(!m_elementType.IsAssignableFrom(elementType))
				{
					// the type passed in is not assignable to the Type we currently Box...
					throw new ArgumentException(SR.GetString("ElementValueNotAssignable", elementType.FullName, m_elementType.FullName));
				}
			}

			if(AllowUndo)
			{
				RegisterUndoAction(new SerializedUndoAction(this, "value"));
			}

			m_kind = theKind;
			m_value = value;

			if(TypeId == null || TypeId.Length == 0)
			{
				// fill in the TypeId if it does not exist
				TypeId = value.GetType().FullName;
				m_kind = theKind;
				m_value = value;
			}

			RaiseDefinitionChangeEvent();
		}

		[DefaultValue(TextKind.NullValue)]
		[Browsable(false)]
		public TextKind Kind
		{
			get
			{
				return m_kind;
			}
			set
			{
				if(AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, "Kind"));
				}

				m_kind = value;
				RaiseDefinitionChangeEvent();
			}
		}
		#endregion

		#region serialize / Deserialize
		protected override void SerializeData(SequenceSerializer serializer)
		{
			serializer.SetDataVersion(typeof(ElementValue).FullName, s_elementValueSerializationVersion);
			// StringLiteral and NullValue are left out, and when reading, a missing kind attribute
			// is read back as NullValue.
			if(Kind != TextKind.StringLiteral && Kind != TextKind.NullValue)
				serializer.AddValue(s_TextKindName, Kind, true);

			// if we are recording for an array and the array has rank <= 2,
			// then record the array lengths
			if((m_value != null) && m_value.GetType().IsArray
				&& (m_value.GetType().GetArrayRank() <= 2))
			{
				object array = (object)m_value;

				// take the zeroth dimension, useful for both rank = 1 and rank = 2
				Array simpleArray = array as Array;

				// recording and accumulating the lengths in each dimension
				string lenAttribute = string.Empty;

				// the length of the first dimension
				int len = simpleArray.GetLength(0);
				// The lengths are written as "rows;columns". For example, a 3 by 4 array is
				// written as "3;4", and a one-dimensional array of 5 is written as "5".
				lenAttribute = len.ToString();

            if (m_value.GetType().GetArrayRank() == 2)
            {
					// the length of the second dimension
					lenAttribute = lenAttribute + s_lengthSeparator + simpleArray.GetLength(1).ToString();
            }

				// write the lengths for all dimensions for this array
				serializer.AddValue(s_lengthName, lenAttribute, true);
			}          

			base.SerializeData(serializer);

			if(Kind == TextKind.Reference)
			{
            // write the reference name only
            serializer.AddValue(string.Empty, Text, false);
			}
			else
			{
				// The value is written using the type named by the type id when one exists, so
				// readers can restore the same type.
				if(TypeId.Length > 0)
					serializer.AddValue(string.Empty, GetValue(), false,
						SequenceDefinition.GetType(TypeId));
				else
					serializer.AddValue(string.Empty, GetValue(), false);
			}
		}

		protected override void DeserializeData(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_elementValueSerializationVersion, typeof(ElementValue).FullName);

			base.DeserializeData(serializer);

			bool allowUndo = AllowUndo;
			// Undo is switched off while the loaded state is restored, so loading does not
			// register undoable edits.
			this.AllowUndo = false;

			if(Kind == TextKind.Reference)
			{
            string theValue = serializer.GetString(string.Empty);

           // The leading @ is removed if present, because Text writes reference names with it.
           if(IsReference(theValue))
           {
              m_value = theValue.Substring(1);
				
           }
           else
           {
              m_value = theValue;
           }
			}
			else
			{
				// only read an array if we recognized an array (rank <= 2) on the way out,
				// i.e. m_arrayDimLengths is non-null
				if(m_arrayDimLengths != null)
				{
            	m_value = serializer.GetSimpleArrayValue(string.Empty, SequenceDefinition.GetType(TypeId), m_arrayDimLengths);
				}
				else
				{
					m_value = serializer.GetValue(string.Empty, SequenceDefinition.GetType(TypeId));
				}

				// default the Kind
				if(m_value != null && Kind == TextKind.NullValue)
					m_kind = TextKind.StringLiteral;

           // record the element Type...
           m_elementType = SequenceDefinition.GetType(TypeId);
			}

			AllowUndo = allowUndo;
		}
		#endregion

		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_elementValueSerializationVersion, typeof(ElementValue).FullName);

			// This uses the Kind setter, so it may register an undo action and raise a change
			// event if undo is on at this point.
			if(serializer.Contains(s_TextKindName))
				Kind = (TextKind)serializer.GetValue(s_TextKindName, typeof(TextKind));
			else
				Kind = TextKind.NullValue;

			// Recover the array lengths in the dimensions, if possible to
			// recognize m_value as an array of rank <= 2, and the lengths of
			// each dimension...
			if(serializer.Contains(s_lengthName))
			{
				m_arrayDimLengths = null;
				
				// the lengths of each dimension...
				string lengthValue = (string)serializer.GetString(s_lengthName);

				// parse it...
				if(lengthValue != null)
				{
					string[] subStrings = lengthValue.Split(new Char[] {s_lengthSeparator});

					m_arrayDimLengths = new int[subStrings.Length];

					for(int i = 0; i < m_arrayDimLengths.Length; i++)
					{
						// int.Parse throws on text that is not a number, and the error is passed
						// to the caller.
						m_arrayDimLengths[i] = int.Parse(subStrings[i]);
					}
				}
			}
			else
			{
				// we can recognize an array of rank <= 2 based on the
				// presence or absence of the "length" attribute....
				m_arrayDimLengths = null;
			}

			base.DeserializeAttributes(serializer);
		}

		#region Validation
		/// <summary>
		/// Called to allow validation of this object.
		/// </summary>
		/// <returns>a problem list</returns>
		public override ProblemList Validate()
		{
			ProblemList list = null;

			// Validate the type and the value; exceptions are wrapped into the problem list
			try
			{
				ValidateTypeId(TypeId);
			
				// return value
				object value;

				switch(m_kind)
				{
					case TextKind.StringLiteral:
					case TextKind.XMLSerial:
						// see if it is convertible
						value = GetValue();
						// A literal that converts to null is reported as a conversion problem in
						// the list instead of thrown.
						if(value == null)
						{
							Problem.Add(ref list, new Problem(
								new ProblemLocation("Value", ProblemIdKind.Property), 
								SR.GetString("ValueTextConversionError", Text), 
								ProblemSeverity.Error, 
								String.Empty, // no help page id 
								this.FullName));
						}
						break;
					case TextKind.Reference:
						ValidateReference(Text);
						break;
					case TextKind.NullValue:
						break;
					default:
						Problem.Add(ref list, new Problem(
							new ProblemLocation("Kind", ProblemIdKind.Property), 
							SR.GetString("ValueKindUnsupported", m_kind), 
							ProblemSeverity.Error, 
							String.Empty, // no help page id 
							FullName + ".Kind"));
						break;
				}
			}
			catch(Exception ex)
			{
				// Any exception during validation, including one from ValidateReference, becomes a
				// problem in the list instead of leaving this method.
				Problem problem = new ProblemExceptionWrapper(null, ex);
				problem.LocationHint = this.FullName;
				Problem.Add(ref list, (Problem)problem);
      }

			return list;
		}

		private void ValidateTypeId(string typeId)
		{
			// An empty or null type id passes validation.
			if(typeId == null || typeId.Length == 0)
				return;

			Type type = SequenceDefinition.GetType(typeId);

			if(type == null)
			{
				throw new ArgumentException(SR.GetString("TypeIdInvalid", typeId));
			}
		}

		/// <summary>
		/// This method may throw an exception if the reference name is not valid.
		/// </summary>
		/// <param name="referenceName">The name of the reference</param>
		protected virtual void ValidateReference(string referenceName)
		{
			// general element value validation is minimal.  Only NamedValues
			// can validate the reference name.
			throw new ArgumentException(SR.GetString("ReferenceErrorAssigningToValue", referenceName, TypeId));
		}
		#endregion

		#region Private Members
        // the element data type
        private System.Type m_elementType;

		private object m_value;
		private const string s_TextKindName = "kind";

		private TextKind m_kind;

		private const string s_TypeIdName = "type";

		private const string s_lengthName = "length";
		
		// the length separator character...used to construct and deconstruct
		// the length attribute value...
		private const char s_lengthSeparator = ';';

		private int[] m_arrayDimLengths;

		// the version of the element value serialization format
		private const int s_elementValueSerializationVersion = 2;
		#endregion
	}

	[TypeConverter(typeof(ElementConverter))]
	public class NamedValue : ElementValue
	{
		#region Public Members
		/// <summary>
		/// Overrides the Name property to make it browsable...
		/// </summary>
		[Browsable(true)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		public virtual ReferenceDirection Direction
		{
			get
			{
				return m_direction;
			}
			set
			{
				if(value == m_direction)
					return;

				if(AllowUndo)
				{
					RegisterUndoAction(new SerializedUndoAction(this, "value"));
				}

				m_direction = value;
				RaiseDefinitionChangeEvent();
			}
		}
		#endregion

		#region serialize/deserialize
		protected override void RaiseDefinitionChangeEvent()
		{
			// An Out value holding a literal raises no change events, so edits to it are not
			// passed on to listeners.
			if (Direction == ReferenceDirection.Out && Kind == TextKind.StringLiteral)
				return;//these won't change even if the value changes,.
			base.RaiseDefinitionChangeEvent ();
		}

		protected override void SerializeData(SequenceSerializer serializer)
		{
			serializer.SetDataVersion(typeof(NamedValue).FullName, s_namedValueSerializationVersion);

			// Direction In is the default and is not written. When reading, a missing attribute
			// keeps the current direction.
			if(m_direction != ReferenceDirection.In) // In is default, no need to serialize
				serializer.AddValue(s_directionName, m_direction, true);

			base.SerializeData(serializer);
		}

		protected override void DeserializeData(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_namedValueSerializationVersion, typeof(NamedValue).FullName);

			base.DeserializeData(serializer);
		}

		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_namedValueSerializationVersion, typeof(NamedValue).FullName);

			if(serializer.Contains(s_directionName))
				m_direction = (ReferenceDirection)serializer.GetValue(s_directionName, typeof(ReferenceDirection));

			base.DeserializeAttributes(serializer);
		}
		#endregion

		/// <summary>
		/// Overrides the base class method to perform validation against the reference name.  The
		/// reference has a qualified name from the root.
		/// </summary>
		/// <param name="referenceName">the qualified name</param>
		protected override void ValidateReference(string referenceName)
		{
			if(!AllowReferenceValidation)
				return;

			// make sure that the argument references a valid context name, and that the
			// reference type Id is compatible with this value.

			// throw an argument exception if the name can not be found (and hence can not be compared)...
			if(Builder != null)
				Builder.ValidateReference(Parent, referenceName, SequenceDefinition.GetType(TypeId), this.m_direction);
		}

		#region Private Members

		/// <summary>
		/// The name of the metadata element to identify the direction
		/// </summary>
		private const string s_directionName = "direction";

		private ReferenceDirection m_direction;

		// v1.0: Original version
		private const int s_namedValueSerializationVersion = 1;
		#endregion
	}
}
