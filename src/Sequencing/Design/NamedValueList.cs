using System;
using System.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// NamedValueList holds the named values of a definition: the parameters of a method call, the
	/// property overrides of a sequence item, or the sequence properties offered before a run.
	/// </summary>
	/// <remarks>
	/// The list is shown in a property grid through ICustomTypeDescriptor, one entry per value under
	/// the value's name. An entry's text is edited in place through the value's converter.
	/// The owners write and read each value themselves; the list itself is not serialized.
	/// </remarks>
	[Serializable]
	public class NamedValueList : DefinitionCollectionBase, ICustomTypeDescriptor
	{
		#region Constructors

		/// <summary>
		/// Creates an empty list.
		/// </summary>
		public NamedValueList()
		{
		}

		/// <summary>
		/// Creates a list holding the same values as the given list.
		/// </summary>
		/// <param name="value">The list to copy.</param>
		public NamedValueList(NamedValueList value)
		{
			// The values are shared, not copied, so an edit through either list is seen by both.
			for (int x = 0; x < value.Count; x++)
				Add(value[x]);
		}

		#endregion

		#region Collection Members

		/// <summary>
		/// Gets or sets the value at the given index.
		/// </summary>
		public NamedValue this[int index]
		{
			get
			{
				return (NamedValue)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds a value to the end of the list.
		/// </summary>
		/// <returns>The index of the added value.</returns>
		public int Add(NamedValue value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Determines whether the list holds the given value.
		/// </summary>
		public bool Contains(NamedValue value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Removes the given value from the list.
		/// </summary>
		public void Remove(NamedValue value)
		{
			List.Remove(value);
		}

		#endregion

		#region ICustomTypeDescriptor Members

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public object GetPropertyOwner(PropertyDescriptor propertyDescriptor)
		{
			// The descriptors read the values through this list.
			return this;
		}

		/// <summary>Override from ICustomTypeDescriptor.</summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The attribute filter is ignored; every value is listed either way.
			return GetProperties();
		}

		/// <summary>
		/// Returns one descriptor per value, named after the value.
		/// </summary>
		public PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);

			for (int i = 0; i < List.Count; i++)
			{
				NamedValue item = (NamedValue)List[i];
				// The descriptor keeps the position and reads the value back through the indexer.
				pds.Add(new NamedValuePropertyDescriptor(this, i, item.Name));
			}
			return pds;
		}

		#endregion

		#region NamedValuePropertyDescriptor

		/// <summary>
		/// Describes one value of a <see cref="NamedValueList"/> to a property grid. The value object
		/// itself is the property value; its converter (<see cref="ElementConverter"/>) turns it
		/// into text and sets it from text in place.
		/// </summary>
		public class NamedValuePropertyDescriptor : PropertyDescriptor
		{
			// The list whose value we represent
			private NamedValueList m_namedValueList;
			// The index in the list of the value we represent
			private int m_index = -1;

			/// <summary>Constructor.</summary>
			public NamedValuePropertyDescriptor(NamedValueList namedValueList, int index, string name) :
				base(name, null)
			{
				m_namedValueList = namedValueList;
				m_index = index;
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override AttributeCollection Attributes
			{
				get
				{
					return new AttributeCollection(null);
				}
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override bool CanResetValue(object component)
			{
				// A named value keeps no default to go back to.
				return false;
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override Type ComponentType
			{
				get
				{
					return m_namedValueList.GetType();
				}
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override string DisplayName
			{
				get
				{
					return Name;
				}
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override string Description
			{
				get
				{
					// The list may have shrunk since GetProperties ran, so the index is checked.
					if (m_index >= m_namedValueList.Count) return "<Deleted>";
					NamedValue value = m_namedValueList[m_index];
					return "TypeId = '" + value.TypeId + "'\r\nDirection = " + value.Direction.ToString();
				}
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override object GetValue(object component)
			{
				if (m_index >= m_namedValueList.Count) return null;
				return m_namedValueList[m_index];
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override bool IsReadOnly
			{
				get
				{
					return false;
				}
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override Type PropertyType
			{
				get
				{
					if (m_index >= m_namedValueList.Count) return typeof(NamedValue);
					// The type of the value object, matching what GetValue returns.
					return m_namedValueList[m_index].GetType();
				}
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override void ResetValue(object component)
			{
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override bool ShouldSerializeValue(object component)
			{
				return true;
			}

			/// <summary>Override from PropertyDescriptor.</summary>
			public override void SetValue(object component, object value)
			{
				// The converter has already changed the value object in place; only the change is
				// reported here.
				OnValueChanged(component, EventArgs.Empty);
			}
		}

		#endregion
	}
}
