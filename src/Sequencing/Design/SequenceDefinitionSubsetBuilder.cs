using System;
using System.Collections;
namespace Agilent.TMFramework.Sequencing.Design
{
/// <summary>
/// This class represents a generic API for extracting a subset of a sequence (i.e.
/// property(ies), flow control(s), and sequence items) from an existing sequence and
/// also providing an interface for inserting the sequence subset into an existing
/// sequence.
///
/// This allows for code reuse and other functionality to be extracted from a sequence
/// and inserted into another by way of a common interface. It is intended to simplify
/// sequence analysis and maintenance along with the extraction of a sequence into
/// reusable components.
/// </summary>
/// <remarks>This base class does not provide the functionality to mathematically combine sequences nor does it account for
/// non-additive subset operations. It simply provides an interface for taking a subset of the sequence items,
/// flow controls, and properties.
/// </remarks>
	public class SequenceDefinitionSubsetBuilder: System.MarshalByRefObject
	{
		/// <summary>The full root (all inclusive) sequence definition.</summary>
		private SequenceDefinition m_root = null;

		/// <summary>The subset of the root definition under construction.</summary>
		private SequenceDefinition m_definition = null;

		/// <summary>Represents a mapping of flow control and property names to the
		/// names they are remapped to.</summary>
		private SortedList m_nameMap = new SortedList();

		/// <summary>Represents a mapping of sequence item full names to the item names
		/// they are remapped to when the items are assigned new parents.</summary>
		private SortedList m_itemNameMap = new SortedList();

		/// <summary>Initializes an instance of a SequenceDefinitionSubsetBuilder.</summary>
		public SequenceDefinitionSubsetBuilder(SequenceDefinition root)
		{
			if (root==null) 
			{
				throw new ArgumentNullException("root");
			}

			m_root = root;
			InitializeSubsetDefinition();
		}
		
		/// <summary>Keeps the MarshalByRef object in existence forever since the service provides an
		/// interface with the IDE so that users can select a subset from within the IDE. Since
		/// the IDE holds a remoting ref to this builder, it should not shut down.</summary>
		public override object InitializeLifetimeService()
		{
			// Returning null gives an infinite remoting lease.
			return null;
		}

		/// <summary>Creates a new subset definition instance so that the builder interface
		/// can be used repeatedly.</summary>
		public void InitializeSubsetDefinition()
		{
			m_definition = new SequenceDefinition();

			// Turn-off reference validation until after the definition is
			// completely built in case there are references to items
			// just being inserted or some references which cannot be
			// resolved by the builder as incomplete
			m_definition.Builder.AllowReferenceValidation = false;

			// This is a subset, and no changes are made yet, therefore undo isn't needed..
			// ..this will also alleviate building unnecessary undo lists inside definitions..
			m_definition.AllowUndo = false; 

			m_definition.Header.Name = m_root.Header.Name + " Subset";
			m_definition.Header.Creator = GetType().Name;
		}

		/// <summary>Uses the root definition's serialization to create a full copy of the source object and return it to the caller.</summary>
		/// <remarks>This assumes that the source object is attached to the root definition. It uses the root definition's
		/// serialization to create a full replica of the source object - thus the source object need not be serializable.</remarks>
		internal object CloneSerializableObject(NamedDefinition source)
		{
			if (source == null || m_root == null) return null;

			// Serialize the source...
			string serializedDef = this.m_root.Builder.GetSerializedDefinition(source);

			// ..and clone...
			return this.m_root.Builder.GetDefinitionFromSerializedValue(serializedDef, source.GetType());
		}

		/// <summary>The sequence definition subset root that will be extracted. Assign additional
		/// <see cref="PropertyDefinition"/>, <see cref="NamedItemList"/>, <see cref="NamedValueList"/>,
		/// <see cref="MethodCallDefinition"/>, <see cref="SequenceItemDefinition"/>, <see cref="NamedDefinition"/>,
		/// and <see cref="FlowControlDefinition"/> objects to the other builder class objects to flesh out
		/// the definition.</summary>
		public SequenceDefinition Definition
		{
			get 
			{ 
				return m_definition;
			}
		}

		/// <summary>Copies a property definition into the subset being constructed.
		/// This method also copies any related flow controls and sequence items.</summary>
		/// <param name="property">Property definition in the root to be copied into the subset definition.</param>
		public void CopyProperty(PropertyDefinition property)
		{
			if (property == null) return;

			// if it already exists, don't overwrite..
			if (this.Definition.Builder.Property.Find(property.Name) != null)
				return; // already copied.

			// add deep copy of new property to the subset..
			PropertyDefinition newProperty = (PropertyDefinition)CloneSerializableObject(property);
			this.Definition.Builder.Property.Add(newProperty);

			// copy all of the sequence items inside the root which reference (or set) the specified property.
			NamedItemList taskItems =  m_root.FlowControls[1].ItemLists[0];
			// Assign items whose Result text starts with "@" + name + "." are treated as setting
			// the property, e.g. "@Gain.Value" for property "Gain".
			string propertyResultPrefix = "@" + property.Name + ".";
			NamedValue parameter;
			NamedValue propertyResult;

			foreach (SequenceItemDefinition item in taskItems.Items)
			{
				parameter = null;
				if (item.MethodCall != null 
					&& item.MethodCall.Parameters != null 
					&& item.MethodCall.Parameters.Count > 0)
				{
					// Only the first method-call parameter is checked as a reference to the
					// property.
					parameter = (NamedValue)item.MethodCall.Parameters[0];
				}

				// if the first parameter on the method call is a reference
				// to the specified property.....
				if (parameter != null 
					&& parameter.Kind == TextKind.Reference
					&& (string)parameter.GetValue() == property.Name)
				{
					// copy it into the subset..
					CopySequenceItem(item);
				}

				// OR....if the sequence item is an assign expression
				// with a result param referencing the property...
				if (item is AssignExpressionItemDefinition)
				{
					propertyResult = (NamedValue)item.Properties.Find("Result");
					if (propertyResult != null && propertyResult.Text.StartsWith(propertyResultPrefix))
					{
						// copy it into the subset...
						CopySequenceItem(item);
					}
				}
			}
		}

		/// <summary>Copies a sequence item (not a header or flowcontrol) from the root sequence into the sequence item subset.
		/// This method also copies any related flow controls and properties.</summary>
		/// <param name="item">Sequence item in the root to be copied into the subset definition.</param>
		public void CopySequenceItem(SequenceItemDefinition item)
		{
			if (item == null) return;

			NamedItemList itemList = item.Parent as NamedItemList;
			FlowControlDefinition flowControl = null;
			if (itemList != null) flowControl = itemList.Parent as FlowControlDefinition;
			// Only items that sit in an item list owned by a flow control can be copied; headers
			// and loose items are ignored.
			if (flowControl == null) return;

			// don't bother copying it if it already exists
			if (this.Definition.Builder.SequenceItem.Find(flowControl.Name, itemList.Name, item.Name) != null)
				return; // already copied.

			FlowControlDefinition fc = this.Definition.Builder.FlowControl.Find(flowControl.Name);
			if (fc == null)
			{
				// Only an empty declaration with the same name, type and use is created, so that
				// just the selected items are copied rather than the whole flow control.
				fc = this.Definition.Builder.FlowControl.Create(flowControl.Name, flowControl.TypeId, flowControl.Use);
				this.Definition.Builder.FlowControl.Add(fc);
			}

			this.Definition.Builder.SequenceItem.AddSequenceItem(flowControl.Name, itemList.Name, 
									(SequenceItemDefinition)CloneSerializableObject(item));

			// Properties and flow controls named under the item's full name, such as an inline
			// body "Loop.Items.Meas", are pulled in with it.
			CopyRelatedDefinitions(item.FullName);
		}

		/// <summary>Copies an entire flow control, its items, and its properties (internal or external).</summary>
		/// <param name="flowcontrol">The flow control instance to be copied.</param>
		public void CopyFlowControl(FlowControlDefinition flowcontrol)
		{
			if (m_root == null || flowcontrol == null) return;

			FlowControlDefinition fc = this.Definition.Builder.FlowControl.Find(flowcontrol.Name);
			// A flow control already in the subset is not copied again, even if the earlier copy
			// was only a declaration holding selected items.
			if (fc != null) return;
			
			// all inclusive...
			fc = CloneSerializableObject(flowcontrol) as FlowControlDefinition;
			this.Definition.Builder.FlowControl.Add(fc);

			// now, copy any related flow controls, items, and properties...
			CopyRelatedDefinitions(flowcontrol.Name);
		}

		/// <summary>Copies all of the flow controls that are not inline into the destination.</summary>
		public void CopyAllFlowControls()
		{
			foreach(FlowControlDefinition def in m_root.FlowControls)
			{
				if (def.Use!=FlowControlUse.Inline)
				{
					this.CopyFlowControl(def);
				}
			}
		}

		/// <summary>Copies all of the properties, externals and globals, into the destination.</summary>
		public void CopyAllProperties()
		{
			foreach (PropertyDefinition def in m_root.Properties)
			{
				this.CopyProperty(def);
			}
		}

		/// <summary>Indicates whether or not the strings represent relative names, where 
		/// the name is either the same as the base name or starts with the base name
		/// followed by a dot.</summary>
		/// <param name="baseName">The base name, i.e. "Measure1".</param>
		/// <param name="name">The possibly related name, i.e. "Measure1.Items.Loop_1".</param>
		/// <returns>True if name is related to the base name.</returns>
		internal static bool IsRelatedName(string baseName, string name)
		{
			if (baseName == null || baseName == string.Empty) return false;
			if (name == null || name == string.Empty) return false;
			// Requires the dot, so "Measure10" is not related to "Measure1".
			return (baseName == name || name.IndexOf(baseName + ".") == 0);
		}

		/// <summary>Copies any flow control and properties whose name is related to the specified
		/// definition's full name into the subset definition.</summary>
		/// <remarks>Note that this method doesn't update the sequence items proper - just
		/// flow controls and properties.
		/// 
		/// This method will only copy definitions out of the root into the subset definition.</remarks>
		/// <param name="definitionFullName">The full name of the definition to check for related flow controls
		/// and properties.</param>
		private void CopyRelatedDefinitions(string definitionFullName)
		{
			if (m_root == null || definitionFullName == null || definitionFullName.Length == 0) return;
			
			if (m_root.Properties != null)
			{
				foreach(PropertyDefinition prop in m_root.Properties)
				{
					if (IsRelatedName(definitionFullName, prop.Name))
					{
						this.CopyProperty(prop);
					}
				}
			}

			if (m_root.FlowControls != null)
			{
				foreach(FlowControlDefinition fc in m_root.FlowControls)
				{
					if (IsRelatedName(definitionFullName, fc.Name))
					{
						this.CopyFlowControl(fc);
					}
				}
			}
		}

		/// <summary>This is used to remove subset definitions from the root definition.
		/// The builder must have been previously initialized with the complete version of the definition.</summary>
		public void RemoveSubsetFromParent()
		{
			// first, remove all properties...
			PropertyDefinition rootProperty;
			foreach(PropertyDefinition subsetProperty in m_definition.Properties)
			{
				rootProperty = m_root.Builder.Property.Find(subsetProperty.Name);
				// Properties are removed first, before the flow controls, and matched by name
				// only.
				if (rootProperty != null) m_root.Properties.Remove(rootProperty);
			}

			// then all of the flow controls, but check the flow control elements
			// first. If the entire flow control had been copied, the elements
			// will match and the flow control can be removed from the parent. If
			// only some elements have been pasted, the child elements are to be
			// removed individually.
			FlowControlDefinition rootFlowControl;
			bool elementMatch;
			string inlineParentFlowControlName, itemListName, lastNamePart;
			FlowControlDefinition parentFlowControl;
			SequenceItemDefinition parentItem;
			int j;
			string propertySearchPrefix;
			PropertyDefinition subsetProp;
			
			foreach(FlowControlDefinition subsetFlowControl in m_definition.FlowControls)
			{
				rootFlowControl = m_root.Builder.FlowControl.Find(subsetFlowControl.Name);
				// if the flow control is in the root definition..
				if (rootFlowControl != null)
				{
					// assume all items are matched but keep checking until an item is
					// not found or a property is not found. If it's not...we know
					// that only part of the flow control is to be removed.
					elementMatch = true;

					// local flow controls only have their sequence items removed.
					if (rootFlowControl.Use == FlowControlUse.Standard)
						elementMatch = false; 
					else if (rootFlowControl.Use == FlowControlUse.Inline) // and for inline...only remove the item
					{
						// Inline flow controls are removed whole only when the item that calls
						// them was also copied into the subset; otherwise just their items are
						// removed.
						elementMatch = false;

						// extract inline name, e.g. from "MyLoop.Items.MyMea" to
						// flowControlName="MyLoop", itemListName="Items", and 
						// itemName="MyMea".
						inlineParentFlowControlName = subsetFlowControl.Name.Substring(0, subsetFlowControl.Name.LastIndexOf('.'));
						itemListName = "Items";
						lastNamePart = subsetFlowControl.Name.Substring(subsetFlowControl.Name.LastIndexOf('.')+1);
						
						parentFlowControl = m_definition.Builder.FlowControl.Find(inlineParentFlowControlName);
						// Names with a non-default list, e.g. "MyLoop.Pre-Items.MyMea", don't
						// resolve on the first try, so one more segment is peeled off as the list
						// name.
						if (parentFlowControl == null && inlineParentFlowControlName.LastIndexOf('.')>0)
						{
							itemListName = inlineParentFlowControlName.Substring(inlineParentFlowControlName.LastIndexOf('.')+1);
							inlineParentFlowControlName = inlineParentFlowControlName.Substring(0, inlineParentFlowControlName.LastIndexOf('.'));
							parentFlowControl = m_definition.Builder.FlowControl.Find(inlineParentFlowControlName);
						}						

						if (parentFlowControl != null)
						{
							parentItem = m_definition.Builder.SequenceItem.Find(inlineParentFlowControlName, itemListName, lastNamePart);
							if (parentItem != null)
							{
								elementMatch = true;
							}
						}
					}
					else
					{
						for(j=0; j<rootFlowControl.ItemLists.Length; j++)
						{
							// Any list whose item count differs means only part of the flow
							// control was copied; ItemLists are matched by index, so the subset is
							// assumed to have the same list layout.
							if (rootFlowControl.ItemLists[j].Items.Count != subsetFlowControl.ItemLists[j].Items.Count)
							{
								elementMatch = false;
								break;
							}
						}
						
						propertySearchPrefix = subsetFlowControl.Name + '.';
						// A property scoped under this flow control but missing from the subset
						// also means a partial copy, so the flow control must stay and only its
						// items are removed.
						foreach(PropertyDefinition localProp in m_root.Properties)
						{
							if (localProp.Name.StartsWith(propertySearchPrefix))
							{
								subsetProp = (m_definition.Properties.Find(localProp.Name) as PropertyDefinition);
								if (subsetProp == null)
								{
									elementMatch = false;
									break;
								}
							}
						}
					}


					if (elementMatch) 
					{
						m_root.FlowControls.Remove(rootFlowControl);
					}
					else
					{
						RemoveFlowControlSequenceItemsFromParent(subsetFlowControl);
					}
				}// else it has already been removed
			}
		}

		/// <summary>This method removes only the sequence items for the specified flow control
		/// (which exist in the subset definition) from the root or parent sequence definition.</summary>
		/// <param name="flowcontrol">Flow control subset to be removed from the parent.</param>
		private void RemoveFlowControlSequenceItemsFromParent(FlowControlDefinition flowcontrol)
		{
			if (flowcontrol == null) return;

			FlowControlDefinition rootFlowControl = m_root.Builder.FlowControl.Find(flowcontrol.Name);
			if (rootFlowControl == null) return;

			for(int i=0; i<flowcontrol.ItemLists.Length; i++)
			{
				ItemList subsetItems = flowcontrol.ItemLists[i].Items;
				ItemList rootItems = rootFlowControl.ItemLists[i].Items;
				// Equal counts are taken to mean every item was copied, so the list is cleared
				// rather than matched name by name.
				if (subsetItems.Count == rootItems.Count)
				{
					rootItems.Clear();
				}
				else
				{
					SequenceItemDefinition rootItem;
					foreach(SequenceItemDefinition subsetItem in subsetItems)
					{
						rootItem=(rootItems.Find(subsetItem.Name) as SequenceItemDefinition);
						if (rootItem != null)
						{
							rootItems.Remove(rootItem);
						}
					}
				}
			}
		}

		/// <summary>Merges a previously serialized (and possibly changed) subset of a sequence definition back into the root sequence
		/// definition, updating all of the flow control items at the same time.</summary>
		/// <param name="serializedSubsetDefinition">The previously serialized subset definition in which to
		/// update the root definition.</param>
		public void MergeSubsetIntoParent(string serializedSubsetDefinition)
		{
			SequenceDefinition subsetDefinition = m_root.Builder.DeserializeSequenceDefinition(serializedSubsetDefinition);
			if (subsetDefinition == null) return;

			// Build a definition map of all names (both flow control and property names)
			// in the subset definition to unique names in the combined definition (for name conflicts
			// etc.) - use this map to help build the new sequence definition...
			this.BuildMergeNameMap(subsetDefinition);

			// copy all of the properties first..
			PropertyDefinition newProperty;

			foreach(PropertyDefinition prop in subsetDefinition.Properties)
			{
				newProperty = (PropertyDefinition)CloneSerializableObject(prop);
				newProperty.Name = this.MapName(newProperty.Name);
				m_root.Builder.Property.Add(newProperty);
			}
						
			foreach(FlowControlDefinition flowcontrol in subsetDefinition.FlowControls)
			{
				FlowControlDefinition existing = m_root.Builder.FlowControl.Find(flowcontrol.Name);
				// Local flow controls are merged item by item into the existing declaration; every
				// other use is added as a renamed copy.
				if (flowcontrol.Use == FlowControlUse.Standard)
				{
					// if it already exists, we're good...
					existing = m_root.Builder.FlowControl.Find(flowcontrol.Name);

					// But if it doesn't already exist, we need to create the flow control (declaration) and
					// then all the sequence items must be copied...
					if (existing == null)
					{
						// The newly created declaration is added to the root, so items
						// merged into it become part of the root definition.
						existing = m_root.Builder.FlowControl.Create(flowcontrol.Name, flowcontrol.TypeId, flowcontrol.Use);
						m_root.Builder.FlowControl.Add(existing);
					}
					
					SequenceItemDefinition copy;
					for (int i=0; i<flowcontrol.ItemLists.Length; i++)
					{
						NamedItemList list = flowcontrol.ItemLists[i];
						NamedItemList existingList = existing.ItemLists[i];

						foreach(SequenceItemDefinition item in list.Items)
						{
							copy = (CloneSerializableObject(item) as SequenceItemDefinition);
							if (copy != null)
							{
								// Item names are mapped using the subset's own flow-control full
								// name as the old path.
								this.MapNames(copy, flowcontrol.FullName, list.Name);
								existingList.Items.Add(copy);
							}
						}
					}
				}
				else // Inline, External or Shared
				{
					FlowControlDefinition copy = (CloneSerializableObject(flowcontrol) as FlowControlDefinition);
					if (copy != null)
					{
						this.MapNames(copy, flowcontrol.FullName);
						m_root.Builder.FlowControl.Add(copy);
					}
				}
			}
		}

		/// <summary>Merges all definitions related to the supplied base name into the current
		/// sequence definition if they don't already exist.</summary>
		/// <param name="subsetDefinition">The subset definition from which to pull all related properties and flow
		/// controls.</param>
		/// <param name="oldFullName">The original full name from which to pull related properties and flow controls.</param>
		/// <param name="namesMappedAlready">True if <see cref="BuildMergeNameMap">BuildMergeNameMap</see> was
		/// previously called. This is used when the root definition has multiple subsets being added into it at one time.</param>
		internal void MergeRelatedDefinitions(SequenceDefinition subsetDefinition, string oldFullName, bool namesMappedAlready)
		{
			if (m_root == null || subsetDefinition == null) return;
			if (!namesMappedAlready)
			{
				// The maps of the root's own subset builder are used, which may be a different
				// instance from this one.
				m_root.Builder.DefinitionSubset.BuildMergeNameMap(subsetDefinition);
			}

			// Copy all of the flow controls that are names are greater than, or match, the oldFullName

			// copy all of the properties first..
			string def1Name;
			string def2Name;
			PropertyDefinition property;
			SequenceItemDefinition item, copy;
			if (subsetDefinition.Properties != null)
			{
				foreach(PropertyDefinition prop in subsetDefinition.Properties)
				{
					def1Name = prop.FullName;

					if (IsRelatedName(oldFullName,  def1Name))
					{
						// don't copy it if it already exists...
						def2Name = m_root.Builder.DefinitionSubset.MapName(prop.Name);
						if (m_root.Builder.Property.Find(def2Name) == null)
						{
							// Map names, copy it, and put it and it's initializer into the root..
							property = m_root.Builder.DefinitionSubset.CloneSerializableObject(prop) as PropertyDefinition;
							property.Name = def2Name;
							m_root.Builder.Property.Add(property);

							// and call the initializer if there is one...
							item = subsetDefinition.Builder.Property.FindInitializeItem(prop.Name, SequenceDefinition.CreationItemPrefix);
							if (item != null)
							{
								copy = m_root.Builder.DefinitionSubset.CloneSerializableObject(item) as SequenceItemDefinition;
								// this will map the name and it's...
								m_root.Builder.DefinitionSubset.MapNames(copy, "Initialize", "Items");

								// ...add it...because this doesn't have a "/Initialize/Initialize" new name to be mapped to...
								m_root.Builder.SequenceItem.AddSequenceItem("Initialize", 
																			"Items", 
																			copy);
							}
						}
					}
				}
			}

			if (subsetDefinition.FlowControls != null)
			{
				string def2Path;
				FlowControlDefinition flowcontrol, existing;
				foreach(FlowControlDefinition flowControl in subsetDefinition.FlowControls)
				{
					def1Name = flowControl.FullName;
					if (IsRelatedName(oldFullName,  def1Name))
					{
						// get the new name for this flow control in the root definition..
						def2Path = m_root.Builder.DefinitionSubset.MapName(flowControl.Name);
						existing = m_root.Builder.FlowControl.Find(def2Path);

						// if it already exists then don't copy it!
						if (existing == null)
						{
							flowcontrol = m_root.Builder.DefinitionSubset.CloneSerializableObject(flowControl) as FlowControlDefinition;
							// The old name passed in is the flow control's own name, used as the
							// relative base for its items' references.
							m_root.Builder.DefinitionSubset.MapNames(flowcontrol, flowControl.Name);
							m_root.Builder.FlowControl.Add(flowcontrol); // add the flow control
						}
					}
				}
			}
		}

		/// <summary>Generates the remappings for the merge operation - which includes the 
		/// mapping of all in-subset flow control and property names to names that are
		/// unique in the entire definition after the definition is merged into the parent.
		/// </summary>
		/// <param name="sourceDefinition">The source definition that is potentially related to the base definition, if this is a merge or extraction operation.</param>
		internal void BuildMergeNameMap(SequenceDefinition sourceDefinition)
		{
			m_nameMap.Clear();
			m_itemNameMap.Clear();

			if (sourceDefinition == null)
				return;

			// first build up flow control name mapping...
			if (sourceDefinition.FlowControls != null)
			{
				foreach(FlowControlDefinition rootFlowControl in sourceDefinition.FlowControls)
				{
					// If the flow control being copied is locally known...
					if (rootFlowControl.Use == FlowControlUse.Standard)
					{
						FlowControlDefinition localFC = m_root.Builder.FlowControl.Find(rootFlowControl.Name);
						// Only local flow controls that already exist in the root can clash; a
						// missing one is copied in whole and keeps its names.
						if (localFC != null) // if the flow control doesn't exist then it will be copied in and we don't need to check for name conflicts
						{
							for(int j=0; j<rootFlowControl.ItemLists.Length; j++)
							{
								NamedItemList subsetList = rootFlowControl.ItemLists[j];
								NamedItemList parentList = localFC.ItemLists[j];

								foreach(SequenceItemDefinition item in subsetList.Items)
								{
									// Item names only need to be unique within the matching list
									// of the existing local flow control; ItemLists are matched by
									// index, so both sides must have the same list layout.
									string newItemName = m_root.Builder.FindUniqueName(parentList.Items, item.Name);
									if (item.Name != newItemName) 
									{
										this.AddItemMap(item.FullName, newItemName);

										// if the item is a flow control call to a local inline flow control
										// as opposed to a normal sequence item that just happens to have the
										// "Flow Control" type...
										if (item is FlowControlItemDefinition)
										{
											FlowControlDefinition calledFlowControl = (sourceDefinition.Builder.FindReferenceDefinition(item, item.HostObject) as FlowControlDefinition);
											if (calledFlowControl != null && calledFlowControl.Use == FlowControlUse.Inline)
											{
												// The called inline flow control lives under the
												// renamed item, so its new full name is the local
												// flow control's full name joined with the item's
												// new name, e.g. "Main.Measure_2".
												newItemName = string.Format("{0}.{1}", rootFlowControl.FullName, newItemName);
												this.AddMap(calledFlowControl.FullName, newItemName);
											}
										}
									}
								}
							}
						}
					}
	
					// else if the flow control being copied is a shared flow...and is not already in the destination name table, add it...
					else if (rootFlowControl.Use == FlowControlUse.Shared || rootFlowControl.Use == FlowControlUse.External)
					{
						// Shared and external flow controls live at the root level, so their names
						// must be unique across all root flow controls.
						string newFCName = m_root.Builder.FindUniqueName(m_root.FlowControls, rootFlowControl.Name);
						if (rootFlowControl.Name != newFCName) 
							this.AddMap(rootFlowControl.Name, newFCName);
					}
					else if (rootFlowControl.Use == FlowControlUse.Inline)
					{
						// do only fully-qualified inline flow controls
						string newFCName = this.MapFullName(rootFlowControl);
						if (rootFlowControl.Name != newFCName) 
							this.AddMap(rootFlowControl.Name, newFCName);
					}
				}

				// now compare property names...build unique ones...
				if (sourceDefinition.Properties != null && m_root.Properties != null)
				{
					foreach(PropertyDefinition subsetProp in sourceDefinition.Properties)
					{
						string newPropName = this.MapFullName(subsetProp);
						newPropName = m_root.Builder.FindUniqueName(m_root.Properties, newPropName);
						if (newPropName != subsetProp.Name)
						{
							this.AddMap(subsetProp.Name, newPropName);
						}
					}
				}

				// Now do a second pass for flow controls and properties in case a flow control or property wasn't in same index that was passed.
				// These two indices aren't entirely resolved until both the properties and flow controls are both completely processed.
				bool hasNameAttemptChanges = (this.m_nameMap.Count>0);
				// Repeats while any non-local flow control gets a new unique name, because
				// renaming one can change the parent path that properties and other flow controls
				// derive their names from. Only flow-control changes set the flag, so property
				// renames alone never cause another pass.
				while(hasNameAttemptChanges)
				{
					string newName = string.Empty;
					hasNameAttemptChanges = false;

					if (sourceDefinition.FlowControls != null)
					{
						foreach(FlowControlDefinition subsetFlowControl in sourceDefinition.FlowControls)
						{
							if (subsetFlowControl.Use != FlowControlUse.Standard)
							{
								newName = this.MapFullName(subsetFlowControl);
								newName = m_root.Builder.FindUniqueName(m_root.FlowControls, newName);
								// Compares against the current mapping rather than the original
								// name so that an already-recorded rename does not keep the loop
								// running.
								if (newName != this.MapName(subsetFlowControl.Name))
								{
									hasNameAttemptChanges = true;
									this.AddMap(subsetFlowControl.Name, newName);
								}
							}
						}			
					}
			
					if (sourceDefinition.Properties != null)
					{
						foreach(PropertyDefinition subsetProp in sourceDefinition.Properties)
						{
							newName = this.MapFullName(subsetProp);
							newName = m_root.Builder.FindUniqueName(m_root.Properties, newName);
							if (newName != this.MapName(subsetProp.Name))
							{
								this.AddMap(subsetProp.Name, newName);
							}
						}		
					}
				}
			}				
		}

		/// <summary>Builds a name map for the inserting the specified definition's properties into the
		/// current sequence definition. This map will remap all properties in the subset, if needed, to
		/// unique names and will remap all initialization items accordingly.</summary>
		/// <param name="sourceDefinition">The source definition which contains the properties selected
		/// to be inserted.</param>
		/// <param name="destinationFlowControlName">The flow control name in the destination definition to which the
		/// new properties will be added. This can be <see langword="null"/> if the properties are to be placed
		/// in the root level.</param>
		internal void BuildPropertiesInsertNameMap
			(SequenceDefinition sourceDefinition, string destinationFlowControlName)
		{
			m_nameMap.Clear();
			m_itemNameMap.Clear();

			// side case for auto-build when one item or flow control is being inserted with another...
			if (m_root == null || sourceDefinition == null) return;

			// for each property...
			string propType;
			SequenceItemDefinition propInit;
			foreach(PropertyDefinition prop in sourceDefinition.Properties)
			{
				propType = prop.Name;
				// Only the last segment of a dotted property name is kept before it is
				// re-qualified with the destination flow control.
				if (propType.IndexOf('.')>0) 
					propType = propType.Substring(propType.LastIndexOf('.')+1);

				if (destinationFlowControlName != null && destinationFlowControlName.Length > 0)
				{
					propType = string.Format("{0}.{1}", destinationFlowControlName, propType);
				}

				propType = m_root.Builder.FindUniqueName(m_root.Properties, propType);
				if (propType != prop.Name)
				{
					this.AddMap(prop.Name, propType);
					propInit = sourceDefinition.Builder.Property.FindInitializeItem(prop.Name, SequenceDefinition.CreationItemPrefix);
					if (propInit != null)
					{

						if (destinationFlowControlName != null && destinationFlowControlName.Length > 0)
                        {
							// The initializer item is named after the property without the
							// destination prefix, so the prefix plus its dot is cut off before the
							// creation prefix is added.
							propType = propType.Substring(destinationFlowControlName.Length + 1);
                        }

                        propType = SequenceDefinition.CreationItemPrefix + propType;
						
						if (propType != propInit.Name)
						{
							this.AddItemMap(propInit.Name, propType);
						}
					}
				}
			}		
		}

		/// <summary>Builds a new name map for inserting the specified definition's items into the current sequence definition.</summary>
		/// <param name="sourceDefinition">The source definition that is potentially related to the base definition.</param>
		/// <param name="insertFlowControlName">The flow control name within the source definition from which to copy the items.</param>
		/// <param name="insertListName">The flow control items list name within the source definition from which the items were copied.</param>
		/// <param name="destinationFlowControlName">The flow control name in the destination definition to which the new items list will be added or appended.</param>
		/// <param name="destinationListName">The item list name in the destination definition under which the new items are to inserted.</param>
		internal void BuildItemsInsertNameMap
			(SequenceDefinition sourceDefinition, string insertFlowControlName, string insertListName,
			string destinationFlowControlName, string destinationListName)
		{
			m_nameMap.Clear();
			m_itemNameMap.Clear();

			// side case for auto-build when one item or flow control is being inserted with another...
			if (m_root == null || sourceDefinition == null) return;
			
			NamedItemList insertList = sourceDefinition.Builder.FlowControl.FindItemList(insertFlowControlName, insertListName);
			// An empty or missing source list leaves both maps cleared, so later lookups return
			// names unchanged.
			if (insertList == null || insertList.Items.Count == 0) return;

			NamedItemList destinationList = m_root.Builder.FlowControl.FindItemList(destinationFlowControlName, destinationListName);
			if (destinationList == null) return;

			// for each item in the subset...
			SequenceItemDefinition item;
			string itemFullName, uniqueItemPath, destitmName;
			
			foreach(SequenceItemDefinition insertItemToMap in insertList.Items)
			{
				item = insertItemToMap;

				itemFullName = item.FullName;
				
				// only remap the item name if it already exists...no need to add all names as mappands for nothing..
				uniqueItemPath = m_root.Builder.FindUniqueName(destinationList.Items, item.Name);
				destitmName = string.Format("{0}.{1}", destinationFlowControlName, uniqueItemPath);
				// Destination item full names follow the same rule: the list segment is only
				// written when the list is not "Items".
				if (destinationListName != "Items")
					destitmName = string.Format("{0}.{1}.{2}", destinationFlowControlName, destinationListName, uniqueItemPath);

				// Only names that collide in the destination list go into the item map; the
				// destination full name is still used below for related properties and flow
				// controls.
				if (uniqueItemPath != item.Name)
					this.AddItemMap(itemFullName, uniqueItemPath);
				
				// setup origination to destination...
				if (destitmName != itemFullName)
				{
					// first, refresh relationship with properties to be inserted...
					if (sourceDefinition.Properties != null)
					{
						foreach(PropertyDefinition originationProp in sourceDefinition.Properties)
						{
							if (IsRelatedName(itemFullName, originationProp.Name))
							{
								// then it's related to the insert item to be mapped...
								string newDestProp = destitmName;
								// A related name longer than the item's full name keeps its tail
								// after the item prefix, e.g. "Loop.Meas.Limit" becomes
								// destitmName + ".Limit".
								if (originationProp.Name.Length > itemFullName.Length)
								{
									newDestProp = string.Format("{0}.{1}", destitmName, originationProp.Name.Substring(itemFullName.Length+1));
								}
								
								// then make sure that the destination is not a conflict within the
								// existing properties...
								newDestProp = m_root.Builder.FindUniqueName(m_root.Properties, newDestProp);
								this.AddMap(originationProp.Name, newDestProp);
							}
						}		
					}
					
					// then, refresh relationships with related flow controls...
					if (sourceDefinition.FlowControls != null)
					{
						foreach(FlowControlDefinition originationFC in sourceDefinition.FlowControls)
						{
							if (IsRelatedName(itemFullName, originationFC.Name))
							{
								string newDestFC = destitmName;
								if (originationFC.Name.Length > itemFullName.Length)
								{
									newDestFC = string.Format("{0}.{1}", destitmName, originationFC.Name.Substring(itemFullName.Length+1));
								}

								// then make sure that the destination is not a conflict within the
								// existing flow controls...
								newDestFC = m_root.Builder.FindUniqueName(m_root.FlowControls, newDestFC);
								this.AddMap(originationFC.Name, newDestFC);
							}
						}
					}
				}
			}
		}

		/// <summary>Adds a flow control or property name map for remapping. A later
		/// remapping of the same name replaces the earlier one.</summary>
		private void AddMap(string oldName, string newName)
		{
			if (oldName == null || newName == null) return;
			if (oldName == newName) return;

			// A missing key reads back as null from SortedList, so null is treated as "not mapped
			// yet"; a later mapping of the same name replaces the earlier one.
			if (m_nameMap[oldName] != null)
			{
				m_nameMap[oldName] = newName;
				return;
			}

			m_nameMap.Add(oldName, newName);
		}
		
		/// <summary>Adds a sequence item name map for remapping. A later
		/// remapping of the same name replaces the earlier one.</summary>
		private void AddItemMap(string oldName, string newName)
		{
			if (oldName == null || newName == null) return;
			if (oldName == newName) return;

			if (m_itemNameMap[oldName] != null)
			{
				m_itemNameMap[oldName] = newName;
				return;
			}

			m_itemNameMap.Add(oldName, newName);
		}

		/// <summary>Grabs the nameMap (<see cref="BuildMergeNameMap">BuildMergeNameMap</see>) remapped name.</summary>
		/// <param name="name">The full name (i.e. <see cref="NamedDefinition.FullName">NamedDefinition.FullName</see>) to map, if necessary.</param>
		/// <returns>The mapped name.</returns>
		internal string MapName(string name)
		{
			if (name == null || name.Length == 0) return string.Empty;
			// Returns the input name when there is no mapping; null or empty input yields an empty
			// string, never null.
			string mapped = (string)m_nameMap[name];
			if (mapped == null || mapped.Length == 0) mapped = name;
			return mapped;
		}

		/// <summary>Grabs the <see cref="BuildMergeNameMap">BuildMergeNameMap</see> nameMap remapped sequence item name.</summary>
		/// <param name="oldFullName">The originally full name of the <see cref="SequenceItemDefinition">SequenceItemDefinition</see>.</param>
		/// <param name="defaultName">Returns this if the oldFullName is not found.</param>
		/// <returns>The mapped item name.</returns>
		internal string MapItemName(string oldFullName, string defaultName)
		{
			if (oldFullName == null || oldFullName.Length == 0) return string.Empty;
			string mapped = (string)m_itemNameMap[oldFullName];
			// Unlike MapName, a missing entry yields the caller's default, which may differ from
			// the key.
			if (mapped == null || mapped.Length == 0) mapped = defaultName;
			return mapped;
		}

		/// <summary>Used for remapping a path relative to a flow control after it has been moved elsewhere into the
		/// root definition.</summary>
		/// <param name="name">The name (i.e. <see cref="NamedDefinition.Name">NamedDefinition.Name</see>) to map, if necessary.</param>
		/// <param name="oldLocalItemListFullName">The original (pre-merge) name of the <see cref="NamedItemList">NamedItemList</see>.</param>
		/// <returns>The mapped name.</returns>
		internal string MapRelativeName(string name, string oldLocalItemListFullName)
		{
			string trgname = name; // trgname is the name of the item being targetted for remapping
			string newname = name; // newname is the new remapped name
			
			// grab the first path element from the host object (its the only part that is path name sensitive)
			if (trgname.IndexOf('.')>0)
			{
				// Only the first dot-separated segment is path sensitive; the rest, e.g. a member
				// after the dot, is carried over unchanged.
				trgname = name.Substring(0, name.IndexOf('.'));
			}

			// Check for a relative path in the original full name...
            // ie. relative to flow control named by the item
			string fullOriginalName = string.Format("{0}.{1}", oldLocalItemListFullName, trgname);
			string remapped = MapName(fullOriginalName);
			if (remapped != fullOriginalName)
			{
				// Only the last segment of the remapped full name is kept, since the host object
				// is written relative to its list; any remainder after the first dot in the
				// original name is re-appended.
				newname = remapped.Substring(remapped.LastIndexOf('.')+1);
				if (trgname != name)
				{
					newname += name.Substring(name.IndexOf('.'));
				}

				return newname;
			}
			
			// if the target name is relative to a shared flow control
            // ie. Shared.*
			// remove the "Shared." prefix after looking for it remapped and then...
			fullOriginalName = string.Format("{0}{1}", "Shared.", trgname);
			remapped = MapName(fullOriginalName);
			if (remapped != fullOriginalName)
			{
				// if it's remapped, put back the non-target part of the name..
				newname = remapped.Substring("Shared.".Length);
				if (name.IndexOf('.')>=0)
					newname = newname.Substring(newname.IndexOf('.')+1);
				if (trgname != name)
				{
					newname += name.Substring(name.IndexOf('.'));
				}

				return newname;
			}
			
			// otherwise, it is potentially a conflict where the name existed somewhere else in the
			// hierarchy of the subset...so, just check straight up...
			remapped = MapName(trgname);
			if (remapped != trgname)
			{
				if (trgname != name)
				{
					remapped += name.Substring(name.IndexOf('.'));
				}

				return remapped;
			}

			// Otherwise, just make no changes..
			return name;
		}

		/// <summary>Encapsulates the <see cref="MapFullName(string)">MapFullName(string)</see> method by using
		/// the <see cref="NamedDefinition.Name">NamedDefinition.Name</see> to perform the remapping, if any.</summary>
		/// <param name="def">The sequence definition to checking for remapping through the name map.</param>
		/// <returns>The possibly remapped full name.
		/// 
		/// See <see cref="MapFullName(string)">MapFullName(string)</see> for more.</returns>
		internal string MapFullName(NamedDefinition def)
		{
			return MapFullName(def.Name);
		}

		/// <summary>This method maps full sequence item and flow control full names - the full names are composed
		/// of the <see cref="NamedDefinition.Name">NamedDefinition.Name</see> of the sequence item and all of its heirarchically related parents.
		/// It looks for the full name, and if not found, then for the parents. This allows implied parent flow controls to be remapped
		/// without re-mapping all of the sequence items and parameters that make use of it.</summary>
		private string MapFullName(string oldFullName)
		{
			// this will map partial and full names...including implied partial flow control paths...
			string tempmapped = MapName(oldFullName);
			// An exact entry takes priority over any remapped parent, so an explicit map for a
			// child overrides the parent-derived name.
			if (tempmapped != oldFullName) return tempmapped;

			// If it's not found in the name map, then check each of the implied parents and see if they were remapped
			// and make that implied old name relative...

			if (oldFullName.IndexOf('.')>0)
			{
				// strip off the last part and see if it was mapped..
				// The last part is typically a name or some other list name..so it won't have any changes...
				// ..in this case we recurse and grab the parent path, then move up level in order to find the parent full name.

				// e.g. "MyLoop.Items.MySpecialWait" has mapped heirarchy and is now "MyLoop2.Items.MySpecialWait", and
				// if we are looking for oldFullName: MyLoop.Items.MySpecialWait, then we need to make sure that the parent part,
				// "MyLoop.Items" is remapped to "MyLoop2.Items".
				string oldParentFullName = oldFullName.Substring(0, oldFullName.LastIndexOf('.'));
				string oldItemListName =  oldFullName.Substring(oldFullName.LastIndexOf('.')+1);
				// Recursion walks up one dot at a time, e.g. "MyLoop.Items.MySpecialWait" tries
				// "MyLoop.Items", then "MyLoop"; the first remapped ancestor wins and only the
				// last segment of this level is re-appended.
				string newParentFullName = MapFullName(oldParentFullName);
				if (newParentFullName != oldParentFullName)
				{
					// Then we need to just join the new and the old sides, e.g. Control2.Items.MyItem
					return string.Format("{0}.{1}", newParentFullName, oldItemListName);
				}
			}
			
			// No mapped ancestor was found at any level, so the name is returned as is and
			// MapName's empty-string result for null or empty input does not apply here.
			return oldFullName;
		}

		/// <summary>Maps the name of a flow control and all of the sequence items inside it.</summary>
		/// <param name="flowcontrol">The flow control to scan for references to definitions.</param>
		/// <param name="oldFullName">The old full name of the flow control.</param> 
		internal void MapNames(FlowControlDefinition flowcontrol, string oldFullName)
		{
			if (flowcontrol == null) return;

			// if the flow control changes, it will already be in the name map...
			flowcontrol.Name = this.MapName(flowcontrol.Name);

			foreach(NamedItemList list in flowcontrol.ItemLists)
			{
				foreach(SequenceItemDefinition item in list.Items)
				{
					this.MapNames(item, oldFullName, list.Name);
				}
			}
		}

		/// <summary>Maps all of the sequence items name, Host Object, method call, and properties for an item inside a flow control.</summary>
		/// <param name="item">The sequence item.</param>
		/// <param name="oldLocalFlowControlFullName">The original name of the flow control being mapped containing the specified item.</param>
		/// <param name="oldItemListName">The original name of the item list being mapped containing the specified item.</param>
		internal void MapNames(SequenceItemDefinition item, string oldLocalFlowControlFullName, string oldItemListName)
		{
			if (item == null) return;

            // Assumes that the old item full name is partway relative to this flow control.
			string oldItemFullName = oldLocalFlowControlFullName;
			// Item full names omit the list segment for the default "Items" list, e.g.
			// "Loop.MyMea", but include it for any other list, e.g. "Loop.Pre-Items.MyMea"; the
			// item map keys must be built the same way.
			if (oldItemListName != "Items") // but, if it's not the default list name, e.g. "Pre-Items", we need to qualify...
			{
                // .e.g. Flow control "Control" under "Items" then the rest of the full name is "Control.Items"...
                oldItemFullName = string.Format("{0}.{1}", oldLocalFlowControlFullName, oldItemListName);
			}

			// setup the item's full name and re-set the new mapped name to the sequence item...
			item.Name = this.MapItemName(string.Format("{0}.{1}", oldItemFullName, item.Name), item.Name);

			// setup the item's host object name relative to the old parent full name and re-set it..
			item.HostObject = this.MapRelativeName(item.HostObject, oldItemFullName);

			// and re-direct the method call objects...
			this.MapNames(item.MethodCall, oldItemFullName);

			// and re-direct the properties..
			this.MapNames(item.Properties, oldItemFullName);
		}

		/// <summary>Refreshes the method call mapping when the flow control owning the item has been inlined back inside the definition.</summary>
		/// <param name="call">The methodcall object to remap to it's new name owner.</param>
		/// <param name="oldLocalItemListFullName">The full name of the item list the method call originated from..</param>
		private void MapNames(MethodCallDefinition call, string oldLocalItemListFullName)
		{
			if (call == null) return;

			this.MapNames(call.Parameters, oldLocalItemListFullName);
		}
		
		/// <summary>Refreshes sequence item parameter mappings when the flow control owning the item has been inlined back inside the definition 
		/// or internalized inside a composite flow control.</summary>
		/// <param name="namedValues">The named values list, containing parameters to remap to the new name owner.</param>
		/// <param name="oldLocalItemListFullName">The full name of the item list the method call originated from.</param>
		private void MapNames(NamedValueList namedValues, string oldLocalItemListFullName)
		{
			if (namedValues == null) return;

			foreach(NamedValue value in namedValues)
			{
				this.MapNames((ElementValue)value, oldLocalItemListFullName);
			}
		}

		/// <summary>Maps a single sequence item parameter when the flow control owning the item has been inlined back inside the definition
		/// or internalized inside a composite flow control.</summary>
		private void MapNames(ElementValue value, string oldLocalItemListFullName)
		{
			if (value == null) return;

			// only references are remapped..
			if (value.Kind == TextKind.Reference)
			{
				// Only references are rewritten; literal values keep their text even if it happens
				// to match a renamed name.
				value.SetReference(m_root, this.MapRelativeName((string)value.GetValue(), oldLocalItemListFullName), ReferenceDirection.InOut);
			}
		}
	}
}
