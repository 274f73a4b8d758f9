/*
 * Holds one named, typed property declaration for a sequence: a type id, an optional default
 * value, a current value copied from the default on demand, an access level and a unit. The Access
 * and Unit setters ignore a value that is no change; otherwise they record a PropertyUndoAction
 * when AllowUndo is set and raise a definition change event. Renaming asks the Builder to rewrite
 * references to the property. SerializeData and DeserializeData round-trip the fields through a
 * SequenceSerializer under version 1, and Validate adds the default value's problems to the base
 * result.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;

using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// PropertyDefinition has been deprecated.  Please use PropertyValueDefinition instead.
	/// </summary>
	[XmlType(Namespace="urn:Agilent.TMFramework:TMComponentModel-1")]
	[TypeConverter(typeof(ExpandableObjectConverter))] 
	public class PropertyDefinition : NamedDefinition, ISequenceSerializable
	{
		/// <summary>
		/// The s_…Name constants serve both as serializer entry keys and as the property names
		/// given to PropertyUndoAction.
		/// </summary>
		private const string s_propertyDefinitionDefaultName = "PropertyDefinition";
		private const int s_propertyDefinitionVersion = 1;

		private const string s_nameName = "Name";
		private const string s_typeIdName = "TypeName";
		private const string s_defaultValueName = "DefaultValue";
		private const string s_accessName = "Access";
		private const string s_unitName = "Unit";

		/// <summary />
		public PropertyDefinition()
		{
			m_serializedName = s_propertyDefinitionDefaultName;
		}

		/// <summary />
		public override string ToString()
		{
			string summary = string.Empty;
			if (CurrentValue != null)
			{
				summary = CurrentValue.ToString();
			}
			else
			{
				summary = TypeId;
			}

			return TruncateSummary(summary);
		}

		/// <summary />
		public override string Name
		{
			get
			{
				return base.Name;
			}

			set
			{	
				if (base.Name != value)
				{
					// Both old names are captured before base.Name changes, so Builder can find
					// references that still use the previous full and short names.
					string oldFullName = FullName;
					string oldName = base.Name;

					base.Name = value;

					if (Builder != null)
					{
						Builder.UpdateReferenceNames(this, oldFullName, oldName, value);
					}
				}
			}

		}

		/// <summary />
		[Browsable(true)]
		public override string TypeId 
		{
			get
			{
				return base.TypeId;
			}
			set
			{
				if (base.TypeId == value)
				{
					return;
				}
				base.TypeId = value;

				// The resolved Type is cached here, and the new type id is pushed into the default
				// and current values so that both stay typed like the property.
				m_propertyType = SequenceDefinition.GetType(value);

				if (DefaultValue != null)
				{
					DefaultValue.TypeId = TypeId;
				}

				if (CurrentValue != null)
				{
					CurrentValue.TypeId = TypeId;
				}

				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary />
		public Type GetPropertyType()
		{
			// Resolves lazily when nothing is cached. If the lookup yields null, it is retried on
			// each call.
			if (m_propertyType == null)
			{
				m_propertyType = SequenceDefinition.GetType(TypeId);
			}

			return m_propertyType;
		}

		/// <summary />
		[Category("Value")]
		public ElementValue DefaultValue
		{
			get
			{
				return m_defaultValue;
			}
			set
			{
				// No need to do anything.
				if ((m_defaultValue == null) && (value == null))
				{
					return;
				}

				// No need to do anything.
				if (m_defaultValue != null)
				{
					if (m_defaultValue.Equals(value))
					{
						return;
					}
				}

				// If there is a value, make sure that it validates ok.
				if (value != null)
				{
					// Validation happens before any state changes, so a rejected value throws
					// ArgumentException carrying the problem list text and leaves the previous
					// default in place.
					ProblemList problems = value.Validate();
					if (problems != null)
					{
						throw new ArgumentException(problems.ToString());
					}
				}

				// Add the Undo record.
				if (this.AllowUndo == true)
				{
					this.RegisterUndoAction(new PropertyUndoAction(this, PropertyDefinition.s_defaultValueName));
				}

				// Remove the old value.
				if (m_defaultValue != null)
				{
					// The old value stops being change-monitored before it is replaced, and the
					// new one is parented, typed and then monitored.
					RemoveChangeMonitoredChild(m_defaultValue);
				}

				// Put in the new one.
				m_defaultValue = value;
				if (m_defaultValue != null)
				{
					m_defaultValue.Parent = this;
				}

				// get the typeId from the property
				if (TypeId.Length > 0 && m_defaultValue != null)
				{
					m_defaultValue.TypeId = TypeId;
				}

				if (m_defaultValue != null)
				{
					AddChangeMonitoredChild(m_defaultValue);
				}
			}
		}

		/// <summary />
		[Category("Value")]
		[TypeConverter(typeof(ExpandableObjectConverter))] 
		public ElementValue CurrentValue
		{
			get
			{
				// The first read after a default exists creates a separate ElementValue, filled by
				// CopyTo from the default, so edits to the current value do not touch the default.
				// The current value stays null when there is no default.
				if (m_currentValue == null)
				{
					if (m_defaultValue != null)
					{
						m_currentValue = new ElementValue();
						m_currentValue.AllowUndo = false;
						m_defaultValue.CopyTo(m_currentValue);
						m_currentValue.AllowUndo = false;
					}
				}
				return m_currentValue;
			}
			set
			{
				m_currentValue = value;

				if (m_currentValue != null)
				{
					// Current values never record undo actions, whether copied from the default or
					// assigned here.
					m_currentValue.AllowUndo = false;
				}

				// get the typeId from the property
				if (TypeId.Length > 0 && m_currentValue != null)
				{
					m_currentValue.TypeId = TypeId;
				}
			}
		}

		/// <summary />
		[DefaultValue(Access.Private)]
		public Access Access
		{
			get
			{
				return m_access;
			}
			set
			{
				// No need to change.
				if (m_access == value)
				{
					return;
				}

				// Add the Undo record.
				if (this.AllowUndo == true)
				{
					this.RegisterUndoAction(new PropertyUndoAction(this, PropertyDefinition.s_accessName));
				}
			
				m_access = value;

				this.RaiseDefinitionChangeEvent();
			}
		}
		private Access m_access;

		/// <summary />
		[DefaultValue("")]
		public string Unit
		{
			get
			{
				return m_unit;
			}
			set
			{
				// Null becomes empty and surrounding spaces are trimmed, so "  mV " is stored as
				// "mV", and setting " mV" afterwards counts as no change.
				string unit = string.Empty;
				if (value != null)
				{
					unit = value.Trim();
				}

				// No need to change.
				if (m_unit == unit)
				{
					return;
				}

				// Add the Undo record.
				if (this.AllowUndo == true)
				{
					this.RegisterUndoAction(new PropertyUndoAction(this, PropertyDefinition.s_unitName));
				}
			
				m_unit = unit;

				this.RaiseDefinitionChangeEvent();
			}
		}

		/// <summary />
		public bool IsGlobal()
		{
			// A name with no dot counts as global. "Gain" is global, while "Limits.Max" is not,
			// and a null name is never global.
			if (Name == null)
			{
				return false;
			}

			return (Name.IndexOf('.') == -1);
		}

		/// <summary />
		protected override void SerializeData(SequenceSerializer serializer)
		{
			// The version is stamped before the base data, and DeserializeData checks it before
			// reading anything.
			serializer.SetDataVersion(typeof(PropertyDefinition).FullName, PropertyDefinition.s_propertyDefinitionVersion);

			base.SerializeData(serializer);

			serializer.AddValue(PropertyDefinition.s_defaultValueName, this.m_defaultValue, false);
			if (this.m_access != Access.Private)
			{
				serializer.AddValue(PropertyDefinition.s_accessName, this.m_access, false);
			}
			if (this.m_unit != "None")
			{
				serializer.AddValue(PropertyDefinition.s_unitName, this.m_unit, false);
			}
		}

		/// <summary />
		protected override void DeserializeData(SequenceSerializer serializer)
		{
			this.CheckVersion(serializer, PropertyDefinition.s_propertyDefinitionVersion, typeof(PropertyDefinition).FullName);
			
			base.DeserializeData(serializer);

			this.m_defaultValue = (ElementValue)serializer.GetValue(PropertyDefinition.s_defaultValueName, typeof(Agilent.TMFramework.Sequencing.Design.ElementValue));
			// A missing default value entry leaves the field null. The loaded value
			// is not registered for change monitoring the way the DefaultValue setter registers
			// it.
			if (this.m_defaultValue != null)
			{
				this.m_defaultValue.Parent = this;
			}
			
			// Access and Unit are read only when their entries exist, so the field values already
			// set on the object are kept when an entry is absent.
			if (serializer.Contains(PropertyDefinition.s_accessName))
			{
				this.m_access = (Access) serializer.GetValue(PropertyDefinition.s_accessName, typeof(Agilent.TMFramework.Sequencing.Design.Access));
			}
			
			if (serializer.Contains(PropertyDefinition.s_unitName))
			{
				this.m_unit = serializer.GetString(PropertyDefinition.s_unitName);
			}
		}

		/// <summary />
		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			this.CheckVersion(serializer, PropertyDefinition.s_propertyDefinitionVersion, typeof(PropertyDefinition).FullName);

			base.DeserializeAttributes(serializer);
		}

		/// <summary />
		public override ProblemList Validate()
		{
			ProblemList problems = base.Validate();

			if (m_defaultValue != null)
			{
				// The default value's problems are merged under the "DefaultValue" name, so they
				// are reported as belonging to that member.
				ProblemList.Merge(ref problems, m_defaultValue.Validate(), PropertyDefinition.s_defaultValueName);
			}

			return problems;
		}

		private Type m_propertyType;
		private ElementValue m_defaultValue;

		private ElementValue m_currentValue;
		private string m_unit = string.Empty;
	}
}
