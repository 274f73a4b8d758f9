/*
 * Defines a sequence item that refers to a flow control through HostObject and keeps its list of
 * property overrides in line with what that flow control exposes. UpdatedProperties uses the
 * Builder to find the referenced definition, then picks an update routine by its Use kind. Each
 * routine returns either the current list, sometimes with entry directions changed in place, or a
 * new list rebuilt when it finds a mismatch. UpdatePropertiesList stores that result, while
 * Validate only compares it against the current list. ToString calls a CallSummary method found by
 * reflection on the referenced type, and serialization adds a StopOnFailCount after the base data.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Represents a reference to a flow control in a sequence.
	/// </summary>
	[Browsable(false)]
    public class FlowControlItemDefinition : SequenceItemDefinition, ISequenceSerializable
	{
		#region Construction, Destruction, & Finalization 

		/// <summary>
		/// Constructs a new instance of the <see cref="FlowControlItemDefinition"/> class.
		/// </summary>
		public FlowControlItemDefinition()
		{
			this.m_serializedName = s_flowControlItemDefinitionDefaultName;
			// Undo is off while TypeId is set so that setting the initial type registers no undo
			// action, and it is turned back on afterwards.
			this.AllowUndo = false;
			this.TypeId = typeof(FlowControlItemRuntime).FullName;
			this.AllowUndo = true;
		}

		#endregion // Construction, Destruction, and Finalization

		#region Overridden methods from Object

		// Documented in the MSDN documentation for the Object class.
		public override string ToString()
		{
			string items = "FlowControl";

			try
			{
				if ( this.Builder != null )
				{
					// Resolves the HostObject reference to its definition. Its TypeId then names
					// the type that supplies the summary text.
					NamedDefinition flowControlDefinition = this.Builder.FindReferenceDefinition(this,this.HostObject);

					if ( flowControlDefinition != null )
					{
						Type type = SequenceDefinition.GetType(flowControlDefinition.TypeId);

						if ( type != null )
						{
							// Invoke is called with a null target, so only a static CallSummary
							// can succeed. An overloaded or instance method throws, and the catch
							// below handles that.
							MethodInfo callsummary = type.GetMethod("CallSummary");
							if ( callsummary != null )
							{
								object[] args = new object[2];
								args[0] = this.HostObject;
								// Without properties, the second argument stays null.
								if ( this.Properties != null )
								{
									args[1] = this.Properties.GetProperties();
								}
								items = callsummary.Invoke(null,args) as string;
							}
						}
					}
				}
			}
			catch
			{
				// Any failure during lookup or the reflective call gives this fixed summary
				// instead of an exception.
				items = "Invalid FlowControl Item";
			}
			return TruncateSummary(items);
		}

		#endregion // Overridden methods from Object

		#region Public Properties
		
		/// <summary>
		/// Gets and sets the name of the flow control item in the sequence. This name program references to the flow control item.
		/// The name can be letters (A...Z, a...z), digits (0...9), and underscores (_), and spaces. It must begin with a letter or an underscore and cannot end with a space.
		/// </summary>
		public override string Name
		{
			get { return base.Name; }
			set
			{
				if ( base.Name != value )
				{
					// The full name is read before the rename because the flow control is looked
					// up under the old name.
					string fullName = this.FullName;

					base.Name = value;

					if ( this.Builder != null )
					{
						FlowControlDefinition flowControl = this.Builder.FlowControl.Find(fullName);
						if ( flowControl != null )
						{
							// Only inline flow controls follow the item's name. The flow control
							// takes the new full name, and HostObject takes the plain new value.
							if ( flowControl.Use == FlowControlUse.Inline )
							{
								flowControl.Name = this.FullName;
								this.HostObject = value;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the method call that this definition refers to.
		/// </summary>
		[Browsable(false)]
		public override MethodCallDefinition MethodCall
		{
			get { return base.MethodCall; }
			set { base.MethodCall = value; }
		}

		/// <summary>
		/// Define how many failures it will take to cause the sequence to stop.
		/// </summary>
		[Description("Define how many failures it will take to cause the sequence to stop.")]
		[DefaultValue(1)]
		public int StopOnFailCount
		{
			get { return this.m_stopOnFailCount; }
			set
			{
				// Setting the same value returns early, so it registers no undo action and raises
				// no change event.
				if (this.m_stopOnFailCount == value)
				{
					return;
				}

				if (this.AllowUndo)
				{
					this.RegisterUndoAction(new ComponentModel.PropertyUndoAction(this, s_stopOnFailName));
				}
				this.m_stopOnFailCount = value;
				this.RaiseDefinitionChangeEvent();
			}
		}

		#endregion // Public Properties

		#region Public methods

		/// <summary>
		/// Update the properties.
		/// </summary>
		public virtual void UpdatePropertiesList()
		{
			if (this.Properties == null)
			{
				this.Properties = new NamedValueList();
			}
			// UpdatedProperties already replaces a null list with an empty one, so this assignment
			// decides the final list.
			this.Properties = this.UpdatedProperties();
		}

		#endregion // Public methods

		#region Private methods

		/// <summary>
		/// Returns the current list unchanged when there is no builder, when the reference does not
		/// resolve to a FlowControlDefinition, or when the Use kind is unknown.
		/// </summary>
		private NamedValueList UpdatedProperties()
		{
			NamedValueList properties = this.Properties;
			if (properties == null)
			{
				properties = new NamedValueList();
			}
			if (this.Builder == null)
			{
				return properties;
			}
			FlowControlDefinition flowcontroldef = this.Builder.FindReferenceDefinition(this,this.HostObject) as FlowControlDefinition;
			if (flowcontroldef == null)
			{
				return properties;
			}

			switch (flowcontroldef.Use)
			{
				case FlowControlUse.External:
					return this.UpdateExternalFlowControlProperties(flowcontroldef);
				case FlowControlUse.Inline:
					return this.UpdateInlineFlowControlProperties(flowcontroldef);
				case FlowControlUse.Shared:
					return this.UpdateSharedFlowControlProperties(flowcontroldef);
				case FlowControlUse.Standard:
					return this.UpdateStandardFlowControlProperties(flowcontroldef);
				default:
					return properties;
			}
		}

		private NamedValueList UpdateSharedFlowControlProperties(FlowControlDefinition flowcontrol)
		{
			NamedValueList properties = this.Properties;
			if (properties == null)
			{
				properties = new NamedValueList();
			}
			if (this.Builder == null)
			{
				return properties;
			}
			SequenceDefinition sequence = this.Builder.GetRootSequenceDefinition();
			if (sequence == null)
			{
				return properties;
			}
			// When the root sequence has no properties, existing overrides are dropped by
			// returning a new empty list. An empty list is returned as it is.
			if (sequence.Properties == null || sequence.Properties.Count == 0)
			{
				if (properties.Count > 0)
				{
					return new NamedValueList();
				}
				else
				{
					return properties;
				}
			}
			
			bool mismatch = false;
			// First pass: each existing override must match a public root sequence property named
			// as the flow control's full name, a dot, and the override name. Otherwise the list is
			// rebuilt.
			for (int i = properties.Count - 1; i >= 0; i--)
			{
				NamedValue valuei = properties[i] as NamedValue;

				PropertyDefinition sequenceproperty = sequence.Properties.Find(flowcontrol.FullName + "." + valuei.Name) as PropertyDefinition;

				// if the property doesn't exist or isn't flowcontrol scope then mismatch
				if (sequenceproperty == null || sequenceproperty.Access != Access.Public)
				{
					mismatch = true;
				}
			}
			foreach (PropertyDefinition propertyi in sequence.Properties)
			{
				// Matches public properties named "<flow control Name>.<override>". For a flow
				// control "Loop", "Loop.Count" gives the override "Count". The dot check rejects
				// "LoopX.Count", and the length check rejects "Loop" itself.
				if (propertyi.Access == Access.Public && propertyi.Name.StartsWith(flowcontrol.Name) && propertyi.Name.Length > flowcontrol.Name.Length && propertyi.Name[flowcontrol.Name.Length] == '.')
				{
					string overridename = propertyi.Name.Remove(0, flowcontrol.Name.Length + 1);

					NamedValue valuei = properties.Find(overridename) as NamedValue;

					// if the override doesn't exist then mismatch
					if (valuei == null)
					{
						mismatch = true;
					}
					else if (valuei.TypeId != propertyi.TypeId) // if types don't match then mismatch
					{
						mismatch = true;
					}
					else
					{
						// update value
						if (valuei.Direction != ReferenceDirection.InOut)
						{
							// A matching override has its direction forced to InOut in place, even
							// if the list is not rebuilt afterwards.
							valuei.Direction = ReferenceDirection.InOut;
						}
					}
				}
			}
			if (mismatch)
			{
				// The rebuilt list has one entry per matching property, in sequence order. Where
				// an override with that name existed, it is copied through NewOverride; otherwise
				// the entry is built from the property's default.
				NamedValueList newList = new NamedValueList();

				foreach(PropertyDefinition sequenceproperty in sequence.Properties)
				{
					if ( sequenceproperty.Access == Access.Public && sequenceproperty.Name.StartsWith(flowcontrol.Name) && sequenceproperty.Name.Length > flowcontrol.Name.Length && sequenceproperty.Name[flowcontrol.Name.Length] == '.')
					{
						string overridename = sequenceproperty.Name.Remove(0,flowcontrol.Name.Length + 1);
					
						NamedValue oldvalue = properties.Find(overridename) as NamedValue;
					
						newList.Add(this.NewOverride(oldvalue,sequenceproperty));
					}
				}
				return newList;
			}
			return properties;
		}

		private NamedValueList UpdateExternalFlowControlProperties(FlowControlDefinition flowcontrol)
		{
			NamedValueList properties = this.Properties;
			if (properties == null)
			{
				properties = new NamedValueList();
			}
			// A flow control that is not an ExternalSequenceDefinition keeps its current list.
			ExternalSequenceDefinition externalflowcontrol = flowcontrol as ExternalSequenceDefinition;

			if (externalflowcontrol == null)
			{
				return properties;
			}

			try
			{
				// Any exception in this block is traced with the external file name, and the
				// current list is returned unchanged.
				SequenceDefinition external = externalflowcontrol.ExternalDefinition;

				if (external == null)
				{
					return properties;
				}
				if (external.Properties == null || external.Properties.Count == 0)
				{
					if (properties.Count > 0)
					{
						return new NamedValueList();
					}
					else
					{
						return properties;
					}
				}

				bool mismatch = false;
				for (int i = properties.Count - 1; i >= 0; i--)
				{
					PropertyDefinition propertyi = external.Properties.Find(properties[i].Name) as PropertyDefinition;

					// if the property doesn't exist or is private scope then mismatch
					if (propertyi == null || propertyi.Access != Access.Public)
					{
						mismatch = true;
					}
				}
				foreach (PropertyDefinition propertyi in external.Properties)
				{
					// Only public properties for which IsGlobal() is true become overrides. They
					// are matched by their full property name, not by a prefix.
					if (propertyi.Access == Access.Public && propertyi.IsGlobal())
					{
						NamedValue valuei = properties.Find(propertyi.Name) as NamedValue;

						// if the override doesn't exist or its wrong type then mismatch
						if (valuei == null || valuei.TypeId != propertyi.TypeId)
						{
							mismatch = true;
						}
						// update value
						if (valuei != null && valuei.Direction != ReferenceDirection.InOut)
						{
							// The direction is fixed in place even when a type mismatch will cause
							// a rebuild.
							valuei.Direction = ReferenceDirection.InOut;
						}
					}
				}
				if (mismatch)
				{
					NamedValueList newList = new NamedValueList();

					foreach(PropertyDefinition property in external.Properties)
					{
						if (property.Access == Access.Public && property.IsGlobal())
						{
							NamedValue oldvalue = properties.Find(property.Name) as NamedValue;
					
							newList.Add(this.NewOverride(oldvalue,property));
						}
					}

					return newList;
				}
				return properties;
			}
			catch(Exception ex)
			{
				Trace.WriteLine(SR.GetString("FileLoadFailed", externalflowcontrol.FileName));
				Trace.WriteLine("  Exception: ", ex.Message);
				return properties;
			}
		}

		private NamedValueList UpdateInlineFlowControlProperties(FlowControlDefinition flowcontrol)
		{

			NamedValueList properties = this.Properties;
			if (properties == null)
			{
				properties = new NamedValueList();
			}
			if (this.Builder == null)
			{
				return properties;
			}
			// Builds a fresh set of default overrides for the flow control's type. These serve as
			// the reference list and, on mismatch, as the result.
			NamedValueList typeproperties = this.Builder.SequenceItem.BuildDefaultOverrides(flowcontrol.TypeId);

			// A count difference alone forces a mismatch, so stale extra overrides are caught even
			// if every default entry finds a match.
			bool mismatch = typeproperties.Count != properties.Count;
			foreach (NamedValue typei in typeproperties)
			{
				NamedValue valuei = properties.Find(typei.Name) as NamedValue;

				// When the name and type match, the existing value is copied into the default
				// entry, and a null or NullValue entry is carried over as null. For example,
				// defaults {A:int, B:string} with existing {A:int = 5} differ in count, so the
				// result is {A = 5, B = default}.
				if (valuei != null && valuei.TypeId == typei.TypeId)
				{
					if (valuei.GetValue() == null || valuei.Kind == TextKind.NullValue)
					{
						typei.SetValue(null);
					}
					else
					{
						typei.Text = valuei.Text;
					}

					if (valuei.Direction != typei.Direction)
					{
						// The direction on the existing entry is aligned with the default, which
						// matters when the current list is kept.
						valuei.Direction = typei.Direction;
					}
				}
				else
				{
					mismatch = true;
				}
			}

			if (mismatch)
			{
				return typeproperties;
			}
			else
			{
				return properties;
			}
		}
		/// <summary>
		/// Copies an override with its direction forced to InOut, keeping its name, type and value.
		/// A null input gives null.
		/// </summary>
		private NamedValue NewOverride(NamedValue oldOverride)
		{
			if (oldOverride == null)
			{
				return null;
			}
			NamedValue namedValue = new NamedValue();

			namedValue.Direction = ReferenceDirection.InOut;
			namedValue.Name = oldOverride.Name;
			namedValue.TypeId = oldOverride.TypeId;
			if (oldOverride.GetValue() == null || oldOverride.Kind == TextKind.NullValue)
			{
				namedValue.SetValue(null);
			}
			else
			{
				namedValue.Text = oldOverride.Text;
			}
			return namedValue;
		}
		private NamedValue NewOverride(NamedValue oldOverride,PropertyDefinition sequenceProperty)
		{
			// An existing override takes priority, so the property's default is used only for new
			// entries.
			if (oldOverride != null)
			{
				return this.NewOverride(oldOverride);
			}

			if (sequenceProperty == null)
			{
				return null;
			}
			NamedValue namedValue = new NamedValue();

			namedValue.Direction = ReferenceDirection.InOut;
			// Global properties keep their full name. Others keep only the text after the last
			// dot, so "Loop.Count" becomes "Count".
			if (sequenceProperty.IsGlobal())
			{
				namedValue.Name = sequenceProperty.Name;
			}
			else
			{
				namedValue.Name = sequenceProperty.Name.Substring(sequenceProperty.Name.LastIndexOf('.')+1);
			}
			namedValue.TypeId = sequenceProperty.TypeId;
			// A missing or NullValue default gives an override holding null.
			if (sequenceProperty.DefaultValue == null || sequenceProperty.DefaultValue.Kind == TextKind.NullValue)
			{
				namedValue.SetValue(null);
			}
			else
			{
				namedValue.Text = sequenceProperty.DefaultValue.Text;
			}
			return namedValue;
		}

		private NamedValueList UpdateStandardFlowControlProperties(FlowControlDefinition flowcontrol)
		{
			// Standard flow controls are handled the same way as inline ones.
			return this.UpdateInlineFlowControlProperties(flowcontrol);
		}

		#endregion //	Private methods

		#region Protected methods

		/// <summary>
		/// Called to serialize the members of this instance.
		/// </summary>
		protected override void SerializeData(SequenceSerializer serializer)
		{
			// The order is data version, type id, base data, then StopOnFailCount. DeserializeData
			// reads them back in the same order after its version check.
			serializer.SetDataVersion(typeof(FlowControlItemDefinition).FullName, s_flowControlItemDefinitionVersion);
			serializer.AddValue("xs:type", FlowControlItemXmlTypeId, true);
			base.SerializeData(serializer);
			serializer.AddValue(s_stopOnFailName, this.m_stopOnFailCount, false);
		}

		/// <summary>
		/// Called to deserialize the members of this instance.
		/// </summary>
		protected override void DeserializeData(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_flowControlItemDefinitionVersion, typeof(FlowControlItemDefinition).FullName);
			base.DeserializeData (serializer);
			// Reads back the count written by SerializeData.
			this.m_stopOnFailCount = serializer.GetInt32(s_stopOnFailName);
		}

		/// <summary>
		/// Called to deserialize the attributes of this instance.
		/// </summary>
		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_flowControlItemDefinitionVersion, typeof(FlowControlItemDefinition).FullName);
			base.DeserializeAttributes(serializer);
		}

		#endregion // Protected methods

		#region ISequenceDefinition Interface

		// Documented in the Interface.
		public override ComponentModel.ProblemList Validate()
		{
			ComponentModel.ProblemList problems = base.Validate ();

			if ( this.MethodCall == null )
			{
				ComponentModel.ProblemLocation location = new ComponentModel.ProblemLocation("MethodCall", ComponentModel.ProblemIdKind.Property);
				ComponentModel.Problem problem = new ComponentModel.Problem(location,SR.GetString("MethodLookupError","<none>",this.TypeId),ComponentModel.ProblemSeverity.Error);
				problem.LocationHint = this.FullName + ".MethodCall";
				ComponentModel.Problem.Add(ref problems,problem);
			}

			if ( this.Builder != null )
			{
				NamedDefinition flowcontrol = this.Builder.FindReferenceHostObjectDefinition(this,this.HostObject);

				if ( flowcontrol != null )
				{
					// The recomputed list is compared with the current one, and any list that
					// Equals judges different is reported as a properties mismatch. Computing it
					// can still change the direction of current entries in place.
					NamedValueList typeProperties = this.UpdatedProperties();

					if (typeProperties != null && !typeProperties.Equals(this.Properties))
					{
						ComponentModel.ProblemLocation location = new ComponentModel.ProblemLocation("Properties",ComponentModel.ProblemIdKind.Property);
						ComponentModel.Problem problem = new ComponentModel.Problem(location,SR.GetString("PropertiesMismatch"),ComponentModel.ProblemSeverity.Error);
						problem.LocationHint = this.FullName + ".Properties";
						ComponentModel.Problem.Add(ref problems,problem);
					}
				}
			}

			return problems;
		}

		#endregion	// ISequenceDefinition Interface

		#region Private members

		private const string s_flowControlItemDefinitionDefaultName = "Item";
		private const int s_flowControlItemDefinitionVersion = 1;
		private const string s_stopOnFailName = "StopOnFailCount";
		internal const string FlowControlItemXmlTypeId = "tm:FlowControlItem";

		/// <summary>
		/// Starts at 1, matching the DefaultValue attribute on StopOnFailCount.
		/// </summary>
		private int m_stopOnFailCount = 1;

		#endregion	// Private members
	}
}
