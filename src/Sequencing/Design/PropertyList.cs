namespace Agilent.TMFramework.Sequencing.Design
{
using System;
using System.Collections;
using System.ComponentModel;

/// <summary>PropertyList contains a list of sequence properties.
/// <p>The list is exposed to the UI through ICustomTypeDescriptor. Only the properties that fall within the
/// current ViewFilter are shown, each under its name relative to the filter. The entries are read-only, but
/// they can be reset to their default value.</p></summary>
[Serializable]
public class PropertyList : DefinitionCollectionBase, ICustomTypeDescriptor
{
	/// <summary>
	/// Empty means global variables only; see FilteredRelativeName.
	/// </summary>
	private string m_viewFilter = String.Empty;	// default is that there is no filter for the variables
	
	/// <summary>Default constructor.</summary>
	public PropertyList(){}

	/// <summary>Conversion constructor.</summary>
	public PropertyList(PropertyList value)
		{
		// Only the items are copied, by reference, one Add at a time. ViewFilter is not copied, so
		// the new list starts with the global view.
		AddRange(value);
		}
		
	/// <summary>Returns the string representation of the collection.</summary>
    public override string ToString()
    	{
    	// The caption follows the filter, for example "Stuff.Subname Variables", and falls back to
    	// "Global Variables" when the filter is null or empty.
    	if (ViewFilter != null && ViewFilter.Length > 0) return ViewFilter + " Variables";
    	return "Global Variables";
    	}
	
	/// <summary>Override from DefinitionCollection returns the properties name.</summary>
	protected override string ItemName(object item)
		{
		if (item is PropertyDefinition)
			return ((PropertyDefinition )item).Name;
		// Items that are not PropertyDefinitions get the empty string as their name.
		return String.Empty;
		}
		
	/// <summary>Gets or sets the string used as a name filter for the properties in the list. This is used
	/// by the PropertyEditor to allow "scoped" variables.</summary>
	/// <value>The property filter. The empty string is taken to mean global variables only.</value>
	public string ViewFilter
		{
		get
			{
			return m_viewFilter;
			}
		set
			{
			if (m_viewFilter != value)
				m_viewFilter = value;
			}
		}
		
	/// <summary>Returns the property name with the view filter removed. If the property is not in the filter
	/// view (ie. doesn't match the filter string exactly) the empty string is returned. If the filter is the
	/// empty string the full name of a global property is returned.</summary>
	/// <param name="property">The property whose name will be truncated by the filter.</param>
	/// <returns>The sub-name of the property that remains once the ViewFilter is removed.</returns>
	public string FilteredRelativeName(PropertyDefinition property)
		{
		// A null filter is handled the same as an empty one, so only global variables are shown.
		if (m_viewFilter == null || m_viewFilter.Length == 0)
			{	// if the filter is empty, return only global variables
			if (property.IsGlobal())
				return property.Name;
			else
				return String.Empty;	// this is not a global variable
			}
		
		// Since the filter is not empty we want to return the names that are part of the filter (and have the names
		// within the filter removed. For Example if the filter were "Stuff.Subname." then the names returned are:
		// Stuff.Subname.Variable => Variable and SubSubName.Variable => String.Empty since it is not in the filter list
		// the tricky one is: Stuff.SubSubName.Variable => String.Empty because we are looking only within the Subname
		// since SubSubName is only a sub-name of Stuff.
		if (property.Name.StartsWith(m_viewFilter))
			{
			// A filter ending in '.' is removed as is. With "Stuff.Subname." (14 characters),
			// "Stuff.Subname.Variable" becomes "Variable", and "Stuff.Subname.Deep.Var" keeps
			// "Deep.Var", so deeper names are shown with their remaining dotted part.
			if (m_viewFilter.EndsWith("."))
				return property.Name.Remove(0, m_viewFilter.Length);
			// A filter without a trailing dot must be followed by a '.' in the name. With filter
			// "Stuff.Subname", "Stuff.Subname.Variable" yields "Variable" (14 characters removed),
			// while "Stuff.SubnameX.Var" has 'X' at index 13 and yields the empty string. A name
			// that equals the filter exactly also yields the empty string.
			if (property.Name.Length > m_viewFilter.Length && property.Name[m_viewFilter.Length] == '.')
				{
				// StartsWith verifies the property name has the filter as a proper subset of it's characters
				// EndsWith verifies that we have the . at the end of the filter (and hence the property name)
				// or we match the . in the property name directly if the filter doesn't end with '.'
				return property.Name.Remove(0, m_viewFilter.Length + 1);
				}
			}
		// if we fell through to here the property name is not in the view filter
		return String.Empty;
		}
		
	/// <summary>Conversion constructor.</summary>
	public PropertyList(PropertyDefinition[] value)
		{
		AddRange(value);
		}

	/// <summary>Overload of the index operator.</summary>
	public PropertyDefinition this[int index]
		{
		get
			{
			// This cast throws if the list holds anything other than a PropertyDefinition, whereas
			// ItemName tolerates such items by returning the empty string.
			return (PropertyDefinition)List[index];
			}
		set
			{
			List[index] = value;
			}
		}

	/// <summary>Overload of Add method.</summary>
	public int Add(PropertyDefinition value)
		{
		return (List.Add(value));
		}

	/// <summary>Overload of Add method.</summary>
	public void AddRange(PropertyDefinition[] value)
		{
		for (int x = 0; x < value.Length; x++)
			Add(value[x]);
		}

	/// <summary>Overload of Add method.</summary>
	public void AddRange(PropertyList value)
		{
		for (int x = 0; x < value.Count; x++)
			Add(value[x]);
		}

	/// <summary>Overload of Contains method.</summary>
	public bool Contains(PropertyDefinition value)
		{
		return (List.Contains(value));
		}

	/// <summary>Overload of CopyTo method.</summary>
	public void CopyTo(PropertyDefinition[] array, int index)
		{
		List.CopyTo(array, index);
		}

	/// <summary>Overload of the IndexOf method.</summary>
	public int IndexOf(PropertyDefinition value)
		{
		return (List.IndexOf(value));
		}

	/// <summary>Overload of the Insert method.</summary>
	public void Insert(int index, PropertyDefinition value)
		{
		List.Insert(index, value);
		}

	/// <summary>Gets a type-safe enumerator.</summary>
	public PropertyDefinitionEnumerator GetEnumerator()
		{
		return new PropertyDefinitionEnumerator(this);
		}

	/// <summary>Overload of the Remove method.</summary>
	public void Remove(PropertyDefinition value)
		{
		List.Remove(value);
		}

	/// <summary>Strongly typed property enumerator.</summary>
	public class PropertyDefinitionEnumerator : IEnumerator
	{
		private IEnumerator baseEnumerator;
		private IEnumerable temp;
		
		/// <summary>Constructor.</summary>
		public PropertyDefinitionEnumerator(PropertyList mappings)
		{
			// The cast makes the call go through the IEnumerable interface. The typed
			// GetEnumerator returns PropertyDefinitionEnumerator, so it cannot be that interface's
			// implementation, and calling it here would construct another wrapper.
			temp = (IEnumerable)(mappings);
			baseEnumerator = temp.GetEnumerator();
		}
		
		/// <summary>Override from IEnumerator.</summary>
		public PropertyDefinition Current
		{
			get
			{
				return ((PropertyDefinition)(baseEnumerator.Current));
			}
		}
		
		/// <summary>Override from IEnumerator.</summary>
		System.Object System.Collections.IEnumerator.Current
		{
			get
			{
				return baseEnumerator.Current;
			}
		}
		
		/// <summary>Override from IEnumerator.</summary>
		public bool MoveNext()
		{
			return baseEnumerator.MoveNext();
		}
		
		/// <summary>Override from IEnumerator.</summary>
		bool System.Collections.IEnumerator.MoveNext()
		{
			return baseEnumerator.MoveNext();
		}
		
		/// <summary>Override from IEnumerator.</summary>
		public void Reset()
		{
			baseEnumerator.Reset();
		}
		
		/// <summary>Override from IEnumerator.</summary>
		void System.Collections.IEnumerator.Reset()
		{
			baseEnumerator.Reset();
		}
	}
	#region ICustomTypeDescriptor Members
	
	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public string GetClassName()
		{
		// Returns the class name of this instance of a component using
		// Reflection.
		return TypeDescriptor.GetClassName(this, true);
		}
		
	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public AttributeCollection GetAttributes()
		{
		// Returns a collection of attributes using Reflection.
		return TypeDescriptor.GetAttributes(this, true);
		}
		
	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public string GetComponentName()
		{
		// Returns the name of the instance of a component using
		// Reflection.
		return TypeDescriptor.GetComponentName(this, true);
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public TypeConverter GetConverter()
		{
		// Returns a type converter for this instance of a component
		// using Reflection.
		return TypeDescriptor.GetConverter(this, true);
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public EventDescriptor GetDefaultEvent()
		{
		// Returns the default event for this instance of a component
		// using Reflection.
		return TypeDescriptor.GetDefaultEvent(this, true);
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public PropertyDescriptor GetDefaultProperty()
		{
		// Returns the default property for this instance of a component
		// using Reflection.
		return TypeDescriptor.GetDefaultProperty(this, true);
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public object GetEditor(Type editorBaseType)
		{
		// Returns an editor of the specified type for this instance of a
		// component using Reflection.
		return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
		// Returns the events for this instance of a component using Reflection.
		return TypeDescriptor.GetEvents(this, attributes, true);
		}
		
	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public EventDescriptorCollection GetEvents()
		{
		// Returns the events for this instance of a component using Reflection.
		return TypeDescriptor.GetEvents(this, true);
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public object GetPropertyOwner(PropertyDescriptor propertyDescriptor)
		{
		// Returns an owner object that contains the specified property
		// descriptor. This implementation returns the list itself.
		return this;
		}

	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
		// The attribute filter is ignored; the same view-filtered set is returned either way.
		return GetProperties();
		}
	
	/// <summary>Override from ICustomTypeDescriptor.</summary>
	public PropertyDescriptorCollection GetProperties()
		{
		// Create a collection object to hold property descriptors
		PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);
		
		// Iterate the list to create property descriptors for each item not filtered out by the view filter
		for (int i = 0; i < List.Count; i++)
			{
			PropertyDefinition item = (PropertyDefinition)List[i];
			string relativeName = FilteredRelativeName(item);
			// The empty string is the only "not in view" signal, so FilteredRelativeName must
			// never return an empty name for a property that should be shown.
			if (relativeName.Length > 0)
				{	// we should display this one.
				// The index passed is the position in the whole list, not in pds, because the
				// descriptor reads the item back through the indexer on every call.
				CollectionPropertyDescriptor pd = new CollectionPropertyDescriptor(this, i, relativeName);
				pds.Add(pd);
				}
			}
		return pds;
		}
	/// <summary>Class that represents a property descriptor. This class in turn uses the PropertyList's
	/// indexer to get a PropertyDefinition at the given index.</summary>
	public class CollectionPropertyDescriptor : PropertyDescriptor
	{
		// The data collection we represent
		private PropertyList m_propertyList;
		// The index in the collection of the value we represent
		private int m_index = -1;
		// Constructor.
		public CollectionPropertyDescriptor(PropertyList propertyList, int index, string name) :
			base(name, null)
			{
			m_propertyList = propertyList;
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
		public override bool CanResetValue(Object component)
			{
			// Every shown entry offers Reset, even though IsReadOnly is true and SetValue ignores
			// its input.
			return true;
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override Type ComponentType
			{
			get
				{
				return m_propertyList.GetType();
				}
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override string DisplayName
			{
			get
				{
				// The name given at construction is the filtered relative name, so the grid shows
				// the short name rather than the full scoped one.
				return Name;
				}
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override string Description
			{
			get
				{
				// The descriptor holds a position, not the item, so the list may have shrunk since
				// GetProperties ran. Every member checks the index against Count before reading.
				if (m_index >= m_propertyList.Count) return "<Deleted>";
				PropertyDefinition pd = m_propertyList[m_index];
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("CurrentValue = "); sb.Append(pd.CurrentValue.ToString());
				sb.Append("\r\nDefaultValue = "); sb.Append(pd.DefaultValue.ToString());
				sb.Append("\r\nTypeId = '"); sb.Append(pd.TypeId); sb.Append("'");
				return sb.ToString();
				}
			}
		
		/// <summary>Override from PropertyDescriptor.</summary>
		public override object GetValue(Object component)
			{
			if (m_index >= m_propertyList.Count) return null;
			return m_propertyList[m_index];
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override bool IsReadOnly
			{
			get
				{
				return true;
				}
			}
		
		/// <summary>Override from PropertyDescriptor.</summary>
		public override string Name
			{
			get
				{
				return base.Name;
				}
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override Type PropertyType
			{
			get
				{
				if (m_index >= m_propertyList.Count) return null;
				// This is the type of the PropertyDefinition object itself, matching what GetValue
				// returns, not the type of its current value.
				return m_propertyList[m_index].GetType();
				}
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override void ResetValue(Object component)
			{
			if (m_index >= m_propertyList.Count) return;
			PropertyDefinition pd = (PropertyDefinition)m_propertyList[m_index];
			// Reset goes through CopyTo on DefaultValue with CurrentValue as the target, instead
			// of assigning a new CurrentValue reference.
			pd.DefaultValue.CopyTo(pd.CurrentValue);
			}

		/// <summary>Override from PropertyDescriptor.</summary>
		public override bool ShouldSerializeValue(Object component)
			{
			return true;
			}
		
		/// <summary>Override from PropertyDescriptor.</summary>
		public override void SetValue(Object component, Object value)
			{
			// We don't support values through the property descriptor
			}
	}
	#endregion
}

}
