using System;
using System.Reflection;
using System.ComponentModel;
using Agilent.TMFramework.Sequencing.Design;
using Agilent.TMFramework.Configuration;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// Resolves a dotted reference to a sequence property, flow-control member or item argument and
	/// reads or writes its value through reflection.
	/// </summary>
	public class ReferenceValueAccessor
	{
		private SequenceRuntime m_runtimeRoot;

		//the reference name as given, without a leading '@'. Used in error messages.
		private string m_originalReferenceName;
		private string m_referenceName;
		private object[] m_memberInfos;
		
		//the SequenceProperty object to the sequence property if this is a reference to one---otherwise null
		private SequenceProperty m_sequenceProperty;
		
		//holds the reference to the top-level object the member chain starts from
		private object m_topParentObject;
		
		//holds the reference to the immediate parent object of the last member in m_memberInfos
		// - the object that owns the field or property that this represents
		private object m_memberOwner;
		
		//SequenceItemRuntime object if referencing an argument of the sequence item---null otherwise
		private SequenceItemRuntime m_itemRuntime;

		//actual field or property info of field or property being referenced
		private FieldInfo m_field;
		private PropertyInfo m_property;
		private PropertyDescriptor m_propertyDescriptor;
		private int m_itemArgumentIndex = -1;
        
		public ReferenceValueAccessor(SequenceRuntime runtimeRoot, NamedDefinition valueDefinition, string referenceName)
		{
			m_runtimeRoot = runtimeRoot;
			// Only a leading '@' is stripped; an '@' elsewhere stays part of the name.
			if (referenceName.IndexOf("@")==0)
			{
				referenceName = referenceName.Substring(1);
			}
			m_originalReferenceName = referenceName;
			string[] splitNames = referenceName.Split('.');
			m_referenceName = referenceName;

			// This check comes after IndexOf has already been called on the name, so a null name
			// fails before it can be reported here.
			if (referenceName == null || referenceName.Length == 0)
			{
				throw new ArgumentException(SR.GetString("ReferenceNameMissing"), referenceName);
			}

			if (runtimeRoot == null)
			{
				throw new NullReferenceException(SR.GetString("RuntimeRootMissing", referenceName));
			}

			//look to see if there is a sequence-owned reference with this name
			NamedDefinition referenceHostDefinition = runtimeRoot.Definition.Builder.FindReferenceHostObjectDefinition(valueDefinition, referenceName);

			//find the item runtime object and argument index for sequence item arguments
			object foundReferenceHost = null;
			System.Type foundReferenceHostType = null;
			bool findingSequenceProperty = false;
			int nameStartIndex = 1;
			// When the host is a flow control and the first segment names it, the lookup is
			// retried as a sequence item reference so that a form like "Item.Arg" can resolve to
			// an item argument.
			if (referenceHostDefinition is FlowControlDefinition && splitNames.Length > 1)
			{
				if (referenceHostDefinition.Name.EndsWith("."+splitNames[0]))
				{
					//we need to check to see if this is a simple reference...like if we are binding something to the 
					//".Enabled" property of a flow control.
					referenceHostDefinition = runtimeRoot.Definition.Builder.FindSequenceItemReferenceDefinition(valueDefinition, splitNames[0]);
				}
			}
			if (referenceHostDefinition == null)
			{
				//try a quick go at the value definition's type...if we have the 
				//type, we can do some quick reflection and see if we can assume
				//it is indeed a simple property of the value itself. This is often
				//called in real-time updated contexts and an early out here can be
				//quite handy
				Type valuesType = Agilent.TMFramework.Sequencing.Design.SequenceDefinition.GetType(valueDefinition.TypeId);
				// This shortcut only matches when the whole reference is one public property name
				// of the value's type; a dotted name never matches and goes on to the throw below.
				if (valuesType != null && valuesType.GetProperty(referenceName) != null)
				{
					//OK!! It is, actually a simple property of the options
					referenceHostDefinition = valueDefinition;
				
					SequenceProperty sequenceProperty = (SequenceProperty)m_runtimeRoot.Properties[valueDefinition.FullName];
					if (sequenceProperty != null)
					{
						m_sequenceProperty = sequenceProperty;
						m_referenceName = string.Format("{0}.{1}", referenceHostDefinition.FullName, referenceName);
						foundReferenceHost = sequenceProperty.GetValue(null);
						if (foundReferenceHost != null)
						{
							foundReferenceHostType = foundReferenceHost.GetType();
						}
						else
						{
							foundReferenceHostType = Agilent.TMFramework.Sequencing.Design.SequenceDefinition.GetType(sequenceProperty.PropertyTypeId);
						}

						// Here the reference itself is the first member, because the host is the
						// value, not a name in the path.
						nameStartIndex = 0;
					}
				}
				else
				{
					throw new ArgumentException(SR.GetString("ReferenceNotFound", m_referenceName));
				}
			}
			else if (referenceHostDefinition is PropertyDefinition)
			{
				m_referenceName = referenceHostDefinition.FullName;
				SequenceProperty sequenceProperty = (SequenceProperty)m_runtimeRoot.Properties[m_referenceName];
				if (sequenceProperty != null)
				{
					m_sequenceProperty = sequenceProperty;
					findingSequenceProperty = true;

					// A reference with no dots is the property itself, so no member chain is built
					// and reads and writes go straight to the SequenceProperty.
					if (referenceName.IndexOf('.') < 0)
					{
						//this is a simple property...!
						//nothing else to do other than to assign this as the member info.
						return;
					}

					foundReferenceHost = sequenceProperty.GetValue(null);
					if (foundReferenceHost != null)
					{
						foundReferenceHostType = foundReferenceHost.GetType();
					}
					else
					{
						foundReferenceHostType = Agilent.TMFramework.Sequencing.Design.SequenceDefinition.GetType(sequenceProperty.PropertyTypeId);
					}
					
					// Segment 0 names the property, so member lookup starts at segment 1.
					nameStartIndex = 1;
				}
				else
				{
					throw new ArgumentException(SR.GetString("ReferenceNotFound", m_referenceName));
				}
			}
			else if (referenceHostDefinition is FlowControlDefinition)
			{
				foundReferenceHost = m_runtimeRoot.FlowControls[referenceHostDefinition.FullName];
				if (foundReferenceHost != null)
				{
					foundReferenceHostType = foundReferenceHost.GetType();
				}
				else
				{
					foundReferenceHostType = Agilent.TMFramework.Sequencing.Design.SequenceDefinition.GetType(referenceHostDefinition.TypeId);
				}

				string name = referenceHostDefinition.Name.Substring(referenceHostDefinition.Name.LastIndexOf('.')+1);
				nameStartIndex = 0;
				// If the first segment is not the flow control's own name, the whole reference is
				// a member path on it; otherwise that segment is skipped and only the rest is
				// walked.
				if (splitNames.Length == 1 || splitNames[0] !=  name)
				{
					m_referenceName = string.Format("{0}.{1}", referenceHostDefinition.FullName, referenceName);
					nameStartIndex = 0;
				}
				else
				{
					nameStartIndex = 1;
					if (referenceHostDefinition.Parent != null)
					{
						m_referenceName = string.Format("{0}.{1}", referenceHostDefinition.FullName, referenceName.Remove(0, splitNames[0].Length+1));
					}
					else
					{
						m_referenceName = referenceName;
					}
				}
			}
			else if (referenceHostDefinition is SequenceItemDefinition)
			{
				if (splitNames.Length < 2)
				{
					//this is an error---though it shouldn't really ever be an error, 
					//becuase the FindHost method should return null first.
					throw new ArgumentException(SR.GetString("ReferenceNotFound", referenceName));
				}
				// This passes the ReferenceName property, which still holds the name as given, not
				// the local copy.
				SetItemArgumentReference(splitNames, referenceHostDefinition as SequenceItemDefinition, ReferenceName);
				return;
			}

			// A sequence property whose value is null can still be resolved from its declared
			// type, because members are reread on every access.
			if (foundReferenceHost == null && !findingSequenceProperty)
			{
				throw new ArgumentException(SR.GetString("ReferenceNotFound", m_referenceName));
			}

			SetMemberOwner(nameStartIndex, splitNames, foundReferenceHost, foundReferenceHostType, referenceName);
		}

		public ReferenceValueAccessor(SequenceItemRuntime itemRuntime, string referenceName)
		{
			if (itemRuntime == null)
			{
				throw new ArgumentNullException("itemRuntime");
			}

			m_runtimeRoot = itemRuntime.RuntimeRoot;

			if (m_runtimeRoot == null)
			{
				throw new NullReferenceException(SR.GetString("RuntimeRootMissing", referenceName));
			}

			if (referenceName.IndexOf("@")==0)
			{
				referenceName = referenceName.Substring(1);
			}

			if (referenceName == null || referenceName.Length == 0)
			{
				throw new ArgumentException(SR.GetString("ReferenceNameMissing"), referenceName);
			}
			m_originalReferenceName = referenceName;
			string[] splitNames = referenceName.Split('.');
			m_referenceName = referenceName;

			SetMemberOwner(0, splitNames, itemRuntime, referenceName);
		}

		public string ReferenceName
		{
			get {return m_referenceName;}
		}

		public string ReferenceTypeId
		{
			get
			{
				if (m_memberOwner == null && m_runtimeRoot != null && m_runtimeRoot.Properties != null)
				{
					SequenceProperty sequenceProperty = (SequenceProperty)m_runtimeRoot.Properties[m_referenceName];
					if (sequenceProperty !=null)
					{
						return sequenceProperty.PropertyTypeId;
					}
					return string.Empty;
				}

				if (m_property != null)
				{
					return m_property.PropertyType.FullName;
				}
				else if (m_propertyDescriptor != null)
				{
					return m_propertyDescriptor.PropertyType.FullName;
				}
				else if (m_field != null)
				{
					return m_field.FieldType.FullName;
				}
				return string.Empty;
			}
		}

		public object GetReferenceValue() 
		{
			RefreshObjectReference();
			if (m_property != null)
			{
				if (m_property.CanRead)
				{
					return m_property.GetValue(m_memberOwner, null);
				}
			}
			else if (m_propertyDescriptor != null)
			{
				return m_propertyDescriptor.GetValue(m_memberOwner);
			}
			else if (m_field != null)
			{
				return m_field.GetValue(m_memberOwner);
			}
			else if (m_sequenceProperty != null)
			{
				return m_sequenceProperty.GetValue(null);
			}
			else if (m_itemRuntime != null)
			{
				return m_itemRuntime.GetArgumentValue(m_itemArgumentIndex);
			}
			return null;
		}

		public void SetReferenceValue(object value) 
		{
			if (m_itemRuntime != null)
			{
				//setting of item argument runtime values is not supported.
				return;
			}

			RefreshObjectReference();
			if (m_property != null)
			{
				if (m_property.CanWrite)
				{
					m_property.SetValue(m_memberOwner, value, null);
				}
			}
			else if (m_propertyDescriptor != null)
			{
				if (!m_propertyDescriptor.IsReadOnly)
				{
					m_propertyDescriptor.SetValue(m_memberOwner, value);
				}
			}
			else if (m_field != null)
			{
				m_field.SetValue(m_memberOwner, value);
			}
			else if (m_sequenceProperty != null)
			{
				m_sequenceProperty.SetValue(value);
			}
		}

		private void SetItemArgumentReference(string[] names,  SequenceItemDefinition itemDefinition, string referenceName)
		{
			if (names == null || names.Length < 2 || itemDefinition == null)
			{
				throw new ApplicationException(string.Format("Internal Error: invalid attempt to set up Sequence Item argument reference for {0}", referenceName));
			}
			
			// Rule: the item's parent is a sequence, and that sequence's parent is the flow
			// control that holds it.
			m_referenceName = itemDefinition.Parent.FullName + '.' + referenceName;
			m_itemRuntime = null;
			FlowControl flowControlRuntime = m_runtimeRoot.FlowControls[itemDefinition.Parent.Parent.FullName] as FlowControl;
			if (flowControlRuntime != null)
			{
				SequenceItemCollection sequenceCollection = flowControlRuntime.Sequences[itemDefinition.Parent.Name] as SequenceItemCollection;
				if (sequenceCollection != null)
				{
					string itemName = names[0];
					for (int i=0; i < sequenceCollection.Count; i++)
					{
						// Items are matched by ReportingName, and only the first match is used.
						if (sequenceCollection[i].ReportingName == itemName)
						{
							m_itemRuntime = sequenceCollection[i] as SequenceItemRuntime;
							break;
						}
					}
				}
			}

			if (m_itemRuntime == null)
			{
				throw new ArgumentException(SR.GetString("ReferenceNotFound", referenceName));
			}
			
			m_itemArgumentIndex = -1;
			string argName = names[1];
			NamedValueList argList = itemDefinition.Builder.SequenceItem.GetArgumentList(itemDefinition);
			for (int i=0; i < argList.Count; i++)
			{
				if (argList[i].Name == argName)
				{
					m_itemArgumentIndex = i;
					break;
				}
			}

			if (m_itemArgumentIndex < 0)
			{
				throw new ArgumentException(SR.GetString("ReferenceNotFound"), referenceName);
			}

			// With exactly item and argument names, values come straight from GetArgumentValue and
			// no member chain is needed.
			if (names.Length == 2)
			{
				//there is nothing left to do
				return;
			}

			//now, create the member references for the rest of the reference
			Type parentObjectType = SequenceDefinition.GetType(argList[m_itemArgumentIndex].TypeId);
			// Members after the argument are resolved against the argument's declared type with no
			// instance, so RefreshObjectReference must supply the argument value later.
			SetMemberOwner(2, names, null, parentObjectType, referenceName);

		}

		private void SetMemberOwner(int startNameIndex, string[] names, object parentObject, string referenceName)
		{
			Type parentObjectType = null;
			if (parentObject != null)
			{
				parentObjectType  = parentObject.GetType();
			}
			SetMemberOwner(startNameIndex, names, parentObject, parentObjectType, referenceName);
		}

		private void SetMemberOwner(int startNameIndex, string[] names, object parentObject, Type parentObjectType, string referenceName)
		{
			object currentParent = parentObject;
			int depth = startNameIndex;
			m_topParentObject = parentObject;

			// A start index equal to the name count is allowed and gives an empty member chain.
			if (startNameIndex > names.Length)
			{
				throw new ArgumentException(string.Format("Internal error: startNameIndex > reference name subnames for '{0}'", referenceName));
			}

			m_memberInfos = new object[names.Length - depth];

			//first try to find a property on the top-level part of the reference...
			Type startObjectType = parentObjectType;
			if (startObjectType == null)
			{
				throw new ArgumentNullException("parentObjectType");
			}

			PropertyInfo curProp = null;
			PropertyDescriptor curProperty = null;
			while (depth < names.Length)
			{
				//first try a simple PropertyInfo
				//look for the first name token as a simple property name
				curProp = startObjectType.GetProperty(names[depth]);
				if (curProp != null)
				{
					m_memberInfos[depth-startNameIndex] = curProp;
					if (depth == names.Length-1)
					{
						//OK! We have the most terminal member here, and we are done!
						m_property = curProp;
						m_memberOwner = currentParent;
						break;
					}
					else
					{
						// While building, currentParent may be null, as with a sequence property
						// value that is null; these intermediate values are only used to find
						// descriptor properties and are recomputed on access.
						currentParent = (currentParent == null) ? null : curProp.GetValue(currentParent, null);
						startObjectType = curProp.PropertyType;
					}
				}

				curProperty = null;
				//   Nope, not a simple property. Before going for the field info, try to find a property
				// descrptor on this thing...
				if (curProp == null && currentParent is ICustomTypeDescriptor)
				{
					PropertyDescriptorCollection propertyCollection = TypeDescriptor.GetProperties(
						currentParent);
					
					if (propertyCollection != null)
					{
						curProperty = propertyCollection.Find(names[depth], false);
						if (curProperty != null)
						{
							m_memberInfos[depth-startNameIndex] = curProperty;
							if (depth == names.Length-1)
							{
								m_propertyDescriptor = curProperty;
								m_memberOwner = currentParent;
								break;
							}
							else
							{
								currentParent = curProperty.GetValue(currentParent);
								startObjectType = curProperty.PropertyType;
							}
						}
					}
					
				}
				
				// ...still nothing...go for FieldInfo
				if (curProp == null && curProperty == null)
				{
					FieldInfo curField = startObjectType.GetField(names[depth]);

					if (curField != null)
					{
						m_memberInfos[depth-startNameIndex] = curField;
						if (depth == names.Length-1)
						{
							m_field = curField;
							m_memberOwner = currentParent;
							//that's all folks!
							break;
						}
						else
						{
							currentParent = curField.GetValue(currentParent);
							startObjectType = curField.FieldType;
						}
					}
					else
					{
						//guess we can't go on from here...
						throw new ArgumentException(SR.GetString("ReferenceNotFound", referenceName));
					}
				}

				// When a property or descriptor matches, the field lookup is skipped and depth
				// advances to the next segment.
				depth++;
			}
		}

		/// <summary>
		/// Walks the stored member chain again from the current top object, so replaced
		/// intermediate objects are picked up before each get or set.
		/// </summary>
		private void RefreshObjectReference()
		{
			if (m_memberInfos == null || m_memberInfos.Length == 0)
			{
				return;
			}

			// The property value is fetched again because the stored object may have been replaced
			// since the accessor was built.
			if (m_sequenceProperty != null)
			{
				//in case we had to recreate the object for whatever reason...
				m_topParentObject = m_sequenceProperty.GetValue(null);	
				if (m_memberInfos.Length == 1)
				{
					m_memberOwner = m_topParentObject;
					return;
				}
			}

			if (m_itemRuntime != null)
			{
				m_topParentObject = m_itemRuntime.GetArgumentValue(m_itemArgumentIndex);
			}

			object tempParent = m_topParentObject;
			// The last member is not walked, since it is the member being read or written and not
			// an owner.
			for (int i=0; i < m_memberInfos.Length-1; i++)
			{			
				object curCandidate = m_memberInfos[i];
				if (curCandidate is PropertyInfo)
				{
					PropertyInfo curProp = curCandidate as PropertyInfo;
					tempParent = curProp.GetValue(tempParent, null);
				}
				else if (curCandidate is PropertyDescriptor)
				{
					PropertyDescriptor curProperty = curCandidate as PropertyDescriptor;
					tempParent = curProperty.GetValue(tempParent);
				}
				else if (curCandidate is FieldInfo)
				{
					FieldInfo curField = curCandidate as FieldInfo;
					tempParent = curField.GetValue(tempParent);
				}
				else
				{
					throw new ArgumentException(string.Format("Internal error: Invalid reflected property for '{0}'", m_originalReferenceName));
				}
			}
            
			m_memberOwner = tempParent;
		}

	}
}
