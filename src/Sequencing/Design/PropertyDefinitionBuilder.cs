using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;

using Agilent.TMFramework.InstrumentIO.Configuration;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.ResultsManagement;


namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// This class provides the methods for finding, adding and removing properties in the given SequenceDefinition
	/// </summary>
	public class PropertyDefinitionBuilder : MarshalByRefObject
	{
		/// <summary>
		/// Every lookup, add and remove below works on this one sequence; a null root turns most
		/// methods into no-ops returning null.
		/// </summary>
		private SequenceDefinition m_root;	/// <summary>This SequenceDefinition contains the properties that this class
											/// operates on</summary>

		/// <summary>Default constructor</summary>
		/// <param name="root">The SequenceDefinition that contains the properties that this
		/// PropertyDefinitionBuilder object operates on</param>
		public PropertyDefinitionBuilder(SequenceDefinition root)
		{
			m_root = root;
		}

		/// <summary>Overrides the base class method.  Returns null to disable the lifetime service.</summary>
		[MtaThread]
		public override object InitializeLifetimeService() 
		{
			// Returning null keeps this remoted object alive for as long as the process holds it,
			// instead of expiring after the default lease.
			return null;
		}

		/// <summary>Finds and returns a PropertyDefinition object given the name of it</summary>
		/// <param name="propertyName">Name of the PropertyDefinition object to find</param>
		/// <returns>If found, a PropertyDefinition object for the property name is returned.  Otherwise, null is returned.</returns>
		[MtaThread]
		public PropertyDefinition Find(string propertyName)
		{
			// May be given the property name preceeded by an '@', so remove it if present.
			if (propertyName.IndexOf("@") == 0)
				propertyName = propertyName.Substring(1);

			// Runs after the '@' is stripped, so "@Gain" and "Gain" find the same property.
			if (m_root == null || m_root.Properties == null)
				return null;

			foreach (PropertyDefinition definition in m_root.Properties)
			{
				// Returns the first match in list order; names are kept unique by Add and Insert,
				// so at most one should match.
				if (definition.Name == propertyName)
					return definition;
			}
			return null;
		}

		/// <summary>Finds and returns a PropertyDefinition object given the name of it</summary>
		/// <param name="propertyName">Name of the PropertyDefinition object to find</param>
		/// <param name="itemPrefix">Prefix that goes before the PropertyDefinition name</param>
		/// <returns>If found, the SequenceItemDefinition Object for the given PropertyDefinition is returned.
		/// Otherwise, null is returned.</returns>
		public SequenceItemDefinition FindInitializeItem(string propertyName, string itemPrefix)
		{
			if (m_root == null)
				return null;

			// The first item list of the second flow control is searched, so this depends on flow
			// controls keeping that fixed order; it throws if fewer than two flow controls or no
			// item list exist.
			NamedItemList itemList = m_root.FlowControls[1].ItemLists[0];

			foreach(SequenceItemDefinition itemDefinition in itemList.Items)
			{
				// All three tests together require an exact match: prefix "Init_" and property
				// "Gain" match only a name of length 9, "Init_Gain", not "Init_XGain" or
				// "Init_Gain" on a longer name.
				if((itemDefinition.Name.StartsWith(itemPrefix)) && 
					(itemDefinition.Name.EndsWith(propertyName)) && 
					(itemDefinition.Name.Length == (itemPrefix.Length + propertyName.Length)))
				{
					return itemDefinition;
				}
			}
			return null;
		}

		/// <summary>Creates a PropertyDefinition object for the given name and type</summary>
		/// <param name="propertyName">Name of the PropertyDefinition to create</param>
		/// <param name="typeId">TypeId of the PropertyDefinition to create</param>
		/// <param name="access">Access of the PropertyDefinition to create</param>
		/// <returns>A PropertyDefinition object with the given name and type is returned</returns>
		[MtaThread]
		public PropertyDefinition Create(string propertyName, string typeId, Access access)
		{
			// create a PropertyDefinition object for the name and type
			PropertyDefinition printDefinition = new PropertyDefinition();

			// When setting the values for the property, there is no need to add the Undos
			printDefinition.AllowUndo = false;
			// Undo is off while the fields are filled in, so building the object records no undo
			// actions.
			printDefinition.Name = propertyName;
			printDefinition.TypeId = typeId;
			printDefinition.Access = access;
			printDefinition.DefaultValue = new ElementValue();
			printDefinition.DefaultValue.TypeId = typeId;
			printDefinition.DefaultValue.Parent = printDefinition;
			printDefinition.CurrentValue = new ElementValue();
			// The current value starts as a copy of the default, so both hold the same type and
			// value until SetValue is called.
			printDefinition.DefaultValue.CopyTo(printDefinition.CurrentValue);
			printDefinition.CurrentValue.AllowUndo = false;
			printDefinition.CurrentValue.Parent = printDefinition;

			// Set the Undos back for the property definition
			// Adding the property definition to a sequence sets this automatically anyways,
			// but we also may create a property definition that will be discarded.
			printDefinition.AllowUndo = true;

			return printDefinition;
		}

		/// <summary>Method overload used to Add a new PropertyDefinition to the list of property definitions</summary>
		public void Add(PropertyDefinition propertyDefinition)
		{
			if (m_root == null || m_root.Properties == null || propertyDefinition == null)
				return;

			// Check to see if the property has already been defined and matches the same type
			PropertyDefinition existingProperty = Find(propertyDefinition.Name);
			// Adding the same name with the same type is accepted as a no-op, so repeated adds are
			// idempotent; a different type is a redefinition error.
			if (existingProperty != null)
			{
				// If exists and is definition type, return without throwing an error
				if (existingProperty.TypeId == propertyDefinition.TypeId)
					return;
				else
				{
					// If exists but does not ref to same type, throw an error
					throw new ArgumentException(SR.GetString("PropertyRedefinitionError", propertyDefinition.Name));
				}
			}

			// Add the PropertyDefinition to the the list of property definitions.
			// The sequence itself is attached to its parent when the sequence is added to
			// the sequence library or assigned to a sequence editor.
			m_root.Properties.Add(propertyDefinition);
		}

		/// <summary>Overload that Adds a new PropertyDefinition to the list of property definitions based on the given parameters</summary>
		/// <param name="propertyName">The name of the PropertyDefinition to add to the properties list</param>
		/// <param name="typeId">The name of the type for the given PropertyDefinition object</param>
		/// <param name="defaultValue">The default value for the given PropertyDefinition object</param>
		/// <param name="access">Access</param>
		[MtaThread]
		public void Add(string propertyName, string typeId, object defaultValue, Access access)
		{
			// Unlike the other Add overload, a null name is not checked here and reaches Find,
			// which throws on it.
			if (m_root == null || m_root.Properties == null)
				return;

			// Check to see if the property has already been defined and matches the same type
			PropertyDefinition existingProperty = Find(propertyName);
			if (existingProperty != null)
			{
				// If exists and is definition type, return without throwing an error
				if (existingProperty.TypeId == typeId)
					return;
				// If exists but doesn't match type, throw an error
				else
				{
					throw new ArgumentException(SR.GetString("PropertyRedefinitionError", propertyName));
				}
			}

			// Create a new PropertyDefinition with the given name and type
			PropertyDefinition printDefinition = Create(propertyName, typeId, access);

			// When setting the values for the property, there is no need to add the Undos
			printDefinition.AllowUndo = false;

			// Set the default value and the current value
			if (defaultValue != null)
			{
				// Both values get the same object so the new property starts at its default; with
				// a null default they stay as Create left them.
				printDefinition.DefaultValue.SetValue(defaultValue);
				printDefinition.CurrentValue.SetValue(defaultValue);
			}

			// Set the Undos back for the property definition
			// Adding the property definition to a sequence sets this automatically anyways,
			// but we also may create a property definition that will be discarded.
			printDefinition.AllowUndo = true;

			// Add the PropertyDefinition to the the list of property definitions.
			// The sequence itself is attached to its parent when the sequence is added to
			// the sequence library or assigned to a sequence editor.
			m_root.Properties.Add(printDefinition);
		}

		/// <summary>Inserts a new PropertyDefinition object at the given index of the list of properties, and
		/// fixes up the property definition to have valid parents if possible.</summary>
		/// <param name="index">Index of where to insert the new PropertyInstance</param>
		/// <param name="propertyDefinition">Definition of property to Insert into the list of properties</param>
		[MtaThread]
		public void Insert(int index, PropertyDefinition propertyDefinition)
		{
			// Insert rejects any existing name, even one of the same type, unlike Add which
			// tolerates a same-type duplicate.
			if (m_root == null || m_root.Properties == null || propertyDefinition == null)
				return;

			// Check to see if the property has already been defined
			PropertyDefinition existingProperty = Find(propertyDefinition.Name);
			if (existingProperty != null)
				throw new ArgumentException(SR.GetString("PropertyRedefinitionError", propertyDefinition.Name));

			// The index goes straight to the list, so it must be within 0..Count or the list
			// throws.
			m_root.Properties.Insert(index, propertyDefinition);
		}

		/// <summary>Deletes the PropertyDefinition object in the list for thae given name.
		/// Note that this has the same effect as calling the Remove method, except that this
		/// method does not return the removed property definition.</summary>
		/// <param name="propertyName">Name of the PropertyDefinition to delete</param>
		[MtaThread]
		public void Delete(string propertyName)
		{
			// Kept as a void form of Remove; the result is discarded.
			Remove(propertyName);
		}

		/// <summary>Removes the PropertyDefinition object in the list for the given name, and
		/// returns the property definition that was removed.</summary>
		/// <param name="propertyName">Name of the PropertyDefinition to remove</param>
		/// <returns>The removed PropertyDefinition, or null if none was found</returns>
		[MtaThread]
		public PropertyDefinition Remove(string propertyName)
		{
			if (m_root == null || m_root.Properties == null)
				return null;

			// Removes only the first property with the name and returns it, or null if none
			// matches.
			for (int i=0; i < m_root.Properties.Count; i++)
			{
				PropertyDefinition printDefinition = m_root.Properties[i];
				if (printDefinition.Name == propertyName)
				{
					m_root.Properties.RemoveAt(i);
					return printDefinition;
				}
			}
			return null;
		}

		/// <summary>Gets a merged list of PropertyDefinitions that can be referenced, given the NamedDefinition
		/// object for which we desire PropertyDefinitions for</summary>
		/// <param name="definition">The NamedDefinition object for which we desire to find the list of
		/// PropertyDefinitions</param>
		/// <param name="filterType">Whether to filter the PropertyDefinition types that are returned by what the
		/// NamedDefinition object expects.  If filtered, the expected type that the <i>definition</i> needs will
		/// be used to compare against the type of the property definition.  If the types match, or if the <i>definition</i>
		/// type is more general than the PropertyDefinition, then it is included in the list.  This works for
		/// In and Out direction properties.</param>
		/// <param name="referenceDirection">Optional reference direction if we only want to return PropertyDefinitions that
		/// can be assigned in that direction.  If "FilterType" is True, then the "expectedType" will need to be assignable from the
		/// PropertyDefinition for Out direction properties.</param>
		/// 
		/// <returns>Gets a merged list of PropertyDefinitions that can be used for given NamedDefinition object</returns>
		[MtaThread]
		public ICollection GetMergedReferenceAlternates(NamedDefinition definition, bool filterType, ReferenceDirection referenceDirection)
		{
			// Returns null rather than an empty collection when there is no definition or root.
			if (definition == null || m_root == null)
				return null;
			
			// Keyed by alias, so duplicates from the several searches below collapse and the
			// result comes back sorted by name.
			System.Collections.SortedList alternates = new System.Collections.SortedList();
			
			// Find all available property references based on the specified definition.  Perform the following:
			// 1) Search backwards for the namespace portion of the name (if applicable)
			// 2) Search the root PropertyDefinitions list as well.

			// Find the common root path of the specified definition name (if any)
			string commonRoot = string.Empty;
			// A top-level definition has no parent, leaves the common root empty and skips the
			// namespace walk.
			if (definition.Parent != null)
				commonRoot = definition.FullName;
			
			Type expectedType = SequenceDefinition.GetType(definition.TypeId);

			// Perform reference searching within the common root
			while (commonRoot.Length > 0)
			{
				// For root "A.B" this accepts "A.B.X" giving "@X"; "A.B.C.X" is rejected because
				// its last dot is past the root, so deeper namespaces are excluded.
				foreach(PropertyDefinition propertyDefinition in m_root.Properties)
				{
					// Filter for only those that we care about?  Or all?
					if (!filterType || IsAssignmentCompatible(definition.Builder, expectedType, propertyDefinition.GetPropertyType(), referenceDirection))
					{
						// If definition name starts with the common root portion, but doesn't contain extra namespaces then it is ok
						if (propertyDefinition.Name.IndexOf(commonRoot) == 0 && propertyDefinition.Name.LastIndexOf('.') == commonRoot.Length)
						{
							// Make sure that we always have an "@" naming prefix for new aliases
							string preAlias = "@" + propertyDefinition.Name.Substring(propertyDefinition.Name.LastIndexOf('.') + 1);
							// The first source to add an alias wins; later sources cannot replace
							// it.
							if (alternates[preAlias] == null)
								alternates[preAlias] = preAlias;
						}
					}
				}
				
				// Remove last namespace from common root
				int lastDot = commonRoot.LastIndexOf('.');
				// Trims one namespace per pass: "A.B.C" becomes "A.B", then "A", then empty, which
				// ends the loop.
				if (lastDot != -1)
					commonRoot = commonRoot.Substring(0, lastDot);
				else
					commonRoot = string.Empty;
			}

			// Now, perform a search for all properties defined in the root (ignoring tree path names)
			foreach (PropertyDefinition propertyDefinition in m_root.Properties)
			{
				// Filter for only those that we care about?  Or all?
				if (!filterType || IsAssignmentCompatible(definition.Builder, expectedType, propertyDefinition.GetPropertyType(), referenceDirection))
				{
					// Only find properties with no "Name spacing"
					if (propertyDefinition.Name.IndexOf('.') == -1)
					{
						// Make sure that we always have an "@" naming prefix for new aliases
						string preAlias = "@" + propertyDefinition.Name;
						if (alternates[preAlias] == null)
							alternates[preAlias] = preAlias;
					}
				}
			}

			// Walk up the set of referencing parents (including the definition itself as well) and add 
			//  FlowControlItemDefinition properties available anywhere along the referencing chain.
			for (NamedDefinition referencingDefinition = definition; referencingDefinition != null; referencingDefinition = referencingDefinition.Parent)
			{
				// Only flow controls on the parent chain, the definition included, add their
				// user-settable parameters.
				if (referencingDefinition is FlowControlDefinition)
				{
					// Get a list of user properties known for the specified type
					NamedValueList userSettableParameters = m_root.Builder.SequenceItem.BuildDefaultOverrides(referencingDefinition.TypeId);
					foreach (NamedValue namedValue in userSettableParameters)
					{
						Type valueType = SequenceDefinition.GetType(namedValue.TypeId);
						if (!filterType || IsAssignmentCompatible(definition.Builder, expectedType, valueType, referenceDirection))
						{
							string preAlias = "@" + namedValue.Name;
							if (alternates[preAlias] == null)
								alternates[preAlias] = preAlias;
						}
					}
				}
			}

			// And lastly, add any items that we reference that appear to be coming "before" us.  That is, any of our parent
			// items that come after us in the item list, or any items that reside in a parent flow control's item list that happed 
			// to appear before our "parent" flow control.
			AddPrecedingItemProperties(alternates, definition, filterType, referenceDirection);

			// The values are the aliases themselves, in sorted order.
			return alternates.Values;
		}

		/// <summary>
		/// Adds references to items that run before the referencing item, walking outward through
		/// each enclosing item list.
		/// </summary>
		private void AddPrecedingItemProperties(SortedList referenceNames, NamedDefinition referencingDefinition, bool filterType, ReferenceDirection referenceDirection)
		{
			if (referencingDefinition == null)
				return;

			Type expectedType = SequenceDefinition.GetType(referencingDefinition.TypeId);
			
			// Walk up our parent definitions until we find a sequenceItemDefinition
			//
			NamedDefinition namedItemDefinition = referencingDefinition;
			// References made from inside an item's arguments are treated as coming from the
			// nearest enclosing sequence item.
			while (namedItemDefinition != null && !(namedItemDefinition is SequenceItemDefinition))
				namedItemDefinition = namedItemDefinition.Parent;

			if (namedItemDefinition == null)
				return;

			// Get the itemlist for the containing flow control of the found item
			//
			NamedDefinition currentItem = namedItemDefinition;
			string itemName = namedItemDefinition.Name;
			NamedItemList actualItemList = m_root.Builder.FlowControl.FindContainingItemList(namedItemDefinition.FullName);

			// The declared item list and item name that we consider to be executing the reference may be different than
			// the actual item, so adjust values in that case.
			//
			SequenceItemDefinition existingSequenceItem = namedItemDefinition as SequenceItemDefinition;
			// A proposed previous item moves the point of reference, so items are gathered up to
			// it and from its list instead of the actual position.
			if (existingSequenceItem != null && existingSequenceItem.ProposedPreviousItem != null)
			{
				itemName = existingSequenceItem.ProposedPreviousItem.Name;
				actualItemList = existingSequenceItem.ProposedPreviousItem.Parent as NamedItemList;
			}

			// Now walk up the chain of item lists for the flow control container that the item resides within
			while (actualItemList != null)
			{
				// Get all preceding items in the current item list and add their properties
				foreach(SequenceItemDefinition itemDefinition in actualItemList.Items)
				{
					// Stop when we get to the assigning item
					if (itemDefinition == currentItem)
						break;

					// Get the alias name for the item
					string itemAliasName = "@" + itemDefinition.Name;

					// Items with no arguments add nothing.
					NamedValueList itemArguments = m_root.Builder.SequenceItem.GetArgumentList(itemDefinition);
					if (itemArguments != null && itemArguments.Count > 0)
					{
						// Reaching the enclosing flow control item stops the scan before its own
						// outputs are offered.
						if (itemDefinition is FlowControlItemDefinition && itemDefinition.Name == itemName)
							break;

						// If we are filtering by type, then add all item argument outputs of compatible type.  Otherwise, just add 
						// the item name (since the referencing item doesn't care).
						if (filterType)
						{
							// Enumerate thru all arguments
							foreach(NamedValue itemArgument in itemArguments)
							{
								// Only arguments that the item writes can be referenced.
								// We must exclude Limit check out parameters because they cannot be  
								// safely referenced until they actually write.
								// And, we must exclude DIO and AE outputs because they should rely on 'Response' and 'Result' respectively.
								// Only certain properties are considered "valid" since existing templates are built using these values
								// instead of the embedded ones found within the objects (which would be a much better solution long term)
								if ((itemArgument.Direction == ReferenceDirection.InOut || itemArgument.Direction == ReferenceDirection.Out) &&
									!ExcludeItemArgument(itemDefinition, itemArgument))
								{
									// Get the name for the reference
									string referenceName = itemAliasName + '.' + itemArgument.Name;

									// Get the real type of the reference (may be different than the declared type)
									Type referenceType = m_root.Builder.FindReferenceType(referencingDefinition, referenceName);

									// Compared as InOut whatever direction was asked for, since
									// these are outputs of earlier items read later.
									if (IsAssignmentCompatible(m_root.Builder, expectedType, referenceType, ReferenceDirection.InOut) && referenceNames[referenceName] == null)
										referenceNames[referenceName] = referenceName;
								}
							}
						}
						else
						{
							// Unfiltered, only the item alias is offered, not its individual
							// arguments.
							if (referenceNames[itemAliasName] == null)
								referenceNames[itemAliasName] = itemAliasName;
						}
					}

					// Stop when we get to the parent item
					if (itemName == itemDefinition.Name)
						break;
				}

				// Move to the next parent and check if we come across another item list containing this flow control.
				// This happens when we have overrides for InParameters, QueuedOperations or BlockCompleteItems.

				// Now, walk up the chain to the topmost flow control parent that holds our flow control container
				string flowControlFullName = actualItemList.Parent.FullName;
				// The containing flow control's last name segment becomes the stop point in the
				// next outer list; "Seq.Loop1" gives "Loop1".
				itemName = flowControlFullName.Substring(flowControlFullName.LastIndexOf('.')+1);
				// Returns null once there is no outer list, which ends the walk.
				actualItemList = m_root.Builder.FlowControl.FindContainingItemList(flowControlFullName);
			}
		}
		
		private bool IsAssignmentCompatible(SequenceDefinitionBuilder builder, Type expectedType, Type referenceType, ReferenceDirection referenceDirection)
		{
			// A type that cannot be resolved is never compatible, even when filtering is on.
			if (expectedType == null || referenceType == null)
				return false;
			
			// Check for the same type
			if (expectedType == referenceType)
				return true;

			// Equal types pass without a builder; anything looser needs the builder's rules.
			if (builder == null)
				return false;

			// Return if assignment compatible
			return builder.IsAssignmentCompatible(expectedType, referenceType, referenceDirection);
		}

		private bool ExcludeItemArgument(SequenceItemDefinition itemDefinition, NamedValue itemArgument)
		{
			// Null inputs are excluded rather than offered.
			if (itemDefinition == null || itemArgument == null)
				return true;
			
			// Writes always occur "out of time order", so we should try to exclude any references to them:

			// Limitcheck outputs are exclude since they don't get set until after my reference is fetched
			if (itemDefinition is LimitCheckItemDefinition)
				return true;
			
			// Except for the Response property,  we have to filter out any Digital IO item references because they 
			// don't get set until after my reference is fetched.
			if (itemDefinition is DirectIOItemDefinition && itemArgument.Name != "Response")
				return true;
			
			// Except for the Result property, we have to filter out any assign expression item references because they 
			// don't get set until after my reference is fetched.
			if (itemDefinition is AssignExpressionItemDefinition && itemArgument.Name != "Result")
				return true;

			// Arguments of other item types are kept.
			return false;
		}
		
		/// <summary>Deserializes the given sequence to verify if it contains Property definitions.</summary>
		/// <param name="serializedSequenceDefinition">The clipboard object</param>
		/// <returns>True if properties exist in the clipboard data.</returns>
		public bool IsSerializedDefinitionDataPresent(string serializedSequenceDefinition)
		{
			// Uses m_root without a null check, so a null root throws here;
			// IsDataObjectDataPresent checks it first.
			SequenceDefinition sequenceDefinition = m_root.Builder.DeserializeSequenceDefinition(serializedSequenceDefinition);

			// Only a sequence with at least one property counts as pasteable data.
			if (sequenceDefinition == null || sequenceDefinition.Properties == null || sequenceDefinition.Properties.Count == 0)
				return false;
			else
				return true;
		}

		/// <summary>Deserializes the given data object to verify if it contains Property definitions.</summary>
		/// <param name="obj">The clipboard object</param>
		/// <returns>True if properties exist in the clipboard data.</returns>
		private bool IsDataObjectDataPresent(IDataObject obj)
		{
			if (obj == null || m_root == null)
				return false;

			// The clipboard data under this format name must be a string, or the cast throws.
			string serializedSeqDefintion = (string)obj.GetData("Agilent.TMFramework.Sequencing.Design.SequenceDefinition");

			return IsSerializedDefinitionDataPresent(serializedSeqDefintion);
		}

		/// <summary>Deserializes the object on the clipboard to verify if it contains Property definitions.</summary>
		/// <returns>True if Paste is possible based on the contents in the clipboard and the given property definition root.</returns>
		public bool IsClipboardDataPresent()
		{
			// Any clipboard failure is reported as nothing to paste.
			try
			{
				return IsDataObjectDataPresent(Clipboard.GetDataObject());
			} 
			catch 
			{
				// For some reason sometimes we get an exception sited in COM interop for advanced clipboard hooking
				// unfortunately, there is no way to get more information
				// therefore, return false so the paste is assumed to fail (and an exception thrown)
				return false;
			}
		}

		/// <summary>Inserts a new PropertyDefinition and associated items of the given serialized sequence
		/// into the list of properties and fixes up the property definition to have valid parents if possible.</summary>
		/// <param name="index">Index of where to insert the new PropertyInstance</param>
		/// <param name="serializedSequenceDefinition">The data in the form of serialized sequence definition</param>
		/// <param name="scopePrefix">The optional prefix that will be appended to the name of the definition</param>
		[MtaThread]
		public void InsertProperties(int index, string serializedSequenceDefinition, string scopePrefix)
		{
			// Sanity check
			if (m_root == null)
				return;

			// Pasted text is deserialized into a separate sequence whose names are remapped before
			// being copied into this one.
			SequenceDefinition newSequenceDefinition = m_root.Builder.DeserializeSequenceDefinition(serializedSequenceDefinition);

			// Sanity check
			if (newSequenceDefinition == null || newSequenceDefinition.Properties == null)
				return;

			// *** Perform the following steps on the properties
			//  1) build the insertion name map for the property definitions and initialize item definitions
			//  2) clone the associated init objects into our new sequence
			//
			m_root.Builder.DefinitionSubset.BuildPropertiesInsertNameMap(newSequenceDefinition, scopePrefix);

			// Perform the initialization for all property definitions first
			foreach (PropertyDefinition propertyDefinition in newSequenceDefinition.Properties)
			{
				// Clone and remap the name of the property definition
				PropertyDefinition newPropertyDefinition = m_root.Builder.DefinitionSubset.CloneSerializableObject(propertyDefinition) as PropertyDefinition;
				// Names are remapped through the map built above so pasted properties do not clash
				// with existing ones.
				newPropertyDefinition.Name = m_root.Builder.DefinitionSubset.MapName(newPropertyDefinition.Name);

				// *** Now, add the new property definition into the sequence root list
				//
				m_root.Properties.Insert(index++, newPropertyDefinition);

				// *** Copy the creation and timeout items just for this property from the "Initialize" flow control into the 
				// root definition (Initialize performs parameter initialization and the Timeout item
				// gives you "Initialize" timeout control over the initialization instructions.
				
				// ***** Create an initializer for the property element
				if(scopePrefix == null || scopePrefix.Length == 0)
				{
					// Initializers are copied only for unscoped pastes; with a prefix only the
					// properties are inserted.
					SequenceItemDefinition sourceItemDefinition = 
						newSequenceDefinition.Builder.Property.FindInitializeItem(
						propertyDefinition.Name, SequenceDefinition.CreationItemPrefix);
					// The lookup uses the property's original name, since the source sequence was
					// not renamed.
					if (sourceItemDefinition != null)
					{
						// Copy over the InitializeItem settings for the Property definition
						SequenceItemDefinition propertyInitializeItem = 
							m_root.Builder.DefinitionSubset.CloneSerializableObject(sourceItemDefinition) as SequenceItemDefinition;
						// References inside the cloned item are remapped as well, so it points at
						// the renamed property.
						m_root.Builder.DefinitionSubset.MapNames(propertyInitializeItem, "Initialize", "Items");
						// Renamed with the same prefix so FindInitializeItem on this sequence can
						// match it to the new property name.
						propertyInitializeItem.Name = SequenceDefinition.CreationItemPrefix + newPropertyDefinition.Name;

						// Get property initialize item list in our new data structure and add the definition there.
						NamedItemList itemDefinitionList = m_root.Builder.FlowControl.FindItemList(
							"Initialize", "Items");
						// Without an Initialize flow control holding an Items list the initializer
						// is dropped silently.
						if(itemDefinitionList != null)
							itemDefinitionList.Items.Add(propertyInitializeItem);
					}

					// ***** Create a timeout initializer for the property element
					sourceItemDefinition = 
						newSequenceDefinition.Builder.Property.FindInitializeItem(
						propertyDefinition.Name, SequenceDefinition.CreateTimeoutPrefix);
					// The timeout item is optional and independent of the creation item.
					if(sourceItemDefinition != null)
					{
						// Copy over the InitializeItemTimeout settings for the Property definition
						SequenceItemDefinition propertyInitializeItemTimeout = 
							m_root.Builder.DefinitionSubset.CloneSerializableObject(sourceItemDefinition) as SequenceItemDefinition;
						m_root.Builder.DefinitionSubset.MapNames(propertyInitializeItemTimeout, "Initialize", "Items");
						// Same naming rule as the creation item, with the timeout prefix.
						propertyInitializeItemTimeout.Name = SequenceDefinition.CreateTimeoutPrefix + newPropertyDefinition.Name;

						// Get property initialize item list in our new data structure and add the definition there.
						NamedItemList itemDefinitionList = m_root.Builder.FlowControl.FindItemList(
							"Initialize", "Items");
						// Same silent drop when the Initialize item list is absent.
						if(itemDefinitionList != null)
							itemDefinitionList.Items.Add(propertyInitializeItemTimeout);
					}
				}
			}
		}
	}

}
