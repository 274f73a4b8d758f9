using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMFramework.Configuration;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Defines the components, parameters, and method flow-control for a test sequence.
	/// </summary> 
	/// <remarks>
	/// The <see cref="SequenceDefinition"/> represents the highest level of organization and control for a test sequence's container. The <see cref="SequenceDefinition"/> 
	/// defines all major components of the sequence, including its name, parameters, header, properties and flow-controls. The parameters section defines any values 
	/// required by a sequence and are made available via dialog at connect-time or run-time. The header section defines 
	/// informational and reporting information that can be published, if requested, during a sequence's execution. The properties section provides a mechanism by which to 
	/// control the valid range and default values that a user is allowed to provide for the sequence parameters. Finally, the flow-control section defines all the logic needed 
	/// to control the flow for a sequence's execution.
	/// </remarks> 
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SequenceDefinition : NamedDefinition, ISequenceSerializable
	{
		// DO NOT CHANGE. Used as property name for persistence.
		public const string AppPropertyName = "App";
		// arbitrary name to define Main FlowControl
		public const string MainFlowControlName = "Main";
		// arbitrary name to define Items list
		public const string ItemsName = "Items";
		// name of initialize flowcontrol
		public const string InitializeFlowControlName = "Initialize";
		// naming convention for shared flowcontrols are Shared.Name
		public const string SharedFlowControlPrefix = "Shared.";
		// naming convention for external flowcontrols are External.Name
		public const string ExternalFlowControlPrefix = "External.";

		// keyword for using this-object in code expresions
		private const string s_This = "this";

		// keyword for return value in CodeExpression methods
		internal const string ReturnName = "_Return";
		/// <summary>
		/// Names used by code generation for creating component instances by type name.
		/// </summary>
		private const string s_CreateInstanceName = "CreateInstance";
		private const string s_CreateInstanceTypeName = "typeName";

		// positions of the required flowcontrols
		private const int s_MainFlowControlIndex = 0;
		/// <summary>
		/// Main must stay at index 0 and Initialize at index 1; the constructor adds them in that
		/// order.
		/// </summary>
		internal const int InitializeFlowControlIndex = 1;

		// naming convention for flowControls used to create items
		public static string CreationItemPrefix
		{
			get
			{
				return "Create_";
			}
		}

		// naming convention for flowControls used to create item timeout values
		public static string CreateTimeoutPrefix
		{
			get
			{
				return "Create_Timeout_";
			}
		}

		internal const string TmExecutableRunMethodName = "Run";

		// Sequence defintion default name
		private const string s_sequenceDefinitionDefaultName = "Sequence";

		//Current Version of the Sequence Definition
		private const int s_sequenceDefinitionVersion = 2;

		// Element names for serializing the values of each member variables
		private const string s_headerDefinitionName = "Header";
		/// <summary>
		/// These strings are element names in saved files, and PropertyUndoAction also uses the
		/// property-name ones to find properties by reflection, so renaming breaks both.
		/// </summary>
		private const string s_reportingName = "ReportingName";
		private const string s_runPolicyName = "RunPolicy";
		private const string s_propertiesName = "Properties";
		private const string s_propertyDefinitionName = "PropertyDefinition";
		private const string s_flowcontrolsName = "FlowControls";
		private const string s_flowControlDefinitionName = "FlowControl";

		// member variables
		private SequenceDefinitionBuilder m_builder;
		/// <summary>
		/// Empty means the Normal policy, and an empty policy is not written when saving.
		/// </summary>
		private string m_runPolicy = string.Empty;
		private	HeaderDefinition m_header;
		private string m_reportingName;
		private PropertyList m_properties;
		private FlowControlList m_flowControls;

		/// <summary> 
		/// Constructor. Creates default Sequence Description, a "Main" flow-control
		/// and an "Initialize" flow-control.
		/// </summary>
		public SequenceDefinition()
		{
			// The builder must exist before the flow controls are created through Builder below.
			m_builder = new SequenceDefinitionBuilder(this);
			
			// create properties
			m_properties = new PropertyList();
			m_properties.Parent = this;
			m_properties.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);

			// create header
			m_header = new HeaderDefinition();
			m_header.Description = "Sequence Definition";
			// Sets the base name field directly, so no undo or change event is raised during
			// construction.
			m_serializedName = s_sequenceDefinitionDefaultName;

			// create flowcontrols
			m_flowControls = new FlowControlList();
			m_flowControls.Parent = this;
			m_flowControls.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);

			// initialize m_flowControls with required "Main" flow-control
			FlowControlDefinition definition = Builder.FlowControl.Create(MainFlowControlName, typeof(SerialFlowControl).FullName, FlowControlUse.Standard);
			Builder.FlowControl.Add(definition);

			// initialize m_flowControls with required "Initialize" flow-control
			definition = Builder.FlowControl.Create(InitializeFlowControlName, typeof(SerialFlowControl).FullName, FlowControlUse.Standard);
			// Initialize runs under the Initialization policy regardless of the sequence policy.
			definition.RunPolicy = "Initialization";
			Builder.FlowControl.Add(definition);
		}

		internal SequenceDefinitionBuilder GetBuilder()
		{
			return m_builder;
		}

		/// <summary> 
		/// Defines the Header section of the <see cref="Agilent.TMFramework.Sequencing.Design.SequenceDefinition"/> containing a description for the 
		/// sequence.
		/// </summary>
		/// <remarks>
		/// The <see cref="Agilent.TMFramework.Sequencing.Design.HeaderDefinition"/> defines the report description element 
		/// that can be published, if requested, along with test-action status after execution.
		/// </remarks>
		[Description("Define Sequence Description.")]
		public HeaderDefinition Header
		{
			get
			{
				return m_header;
			}
			set
			{
				if (m_header == null && value == null)
				{
					return;
				}

				// Setting an equal header is a no-op and records no undo.
				if (m_header != null && m_header.Equals(value))
				{
					return;
				}

				if (AllowUndo)
				{
					// The undo action must be registered before the field changes so it captures
					// the old header.
					RegisterUndoAction(new PropertyUndoAction(this, s_headerDefinitionName));
				}

				if (m_header != null)
				{
					// The old header stops reporting changes to this definition before it is
					// replaced.
					RemoveChangeMonitoredChild(m_header);
				}

				m_header = value;

				if (m_header != null)
				{
					AddChangeMonitoredChild(m_header);
				}
			}
		}

		/// <summary> 
		/// Defines the run-policy context for the entire SequenceRuntime, when it is loaded.
		/// </summary>
		/// <remarks>
		/// An empty string is treated as the Normal policy. Any other value is validated when it is set.
		/// </remarks>
		[Description("Define the Run Policy for this definition, if different from 'Normal'.")]
		public string RunPolicy
		{
			get
			{
				return m_runPolicy;
			}
			set
			{
				if (m_runPolicy == value)
				{
					return;
				}

				// do not allow bad policy value to be set
				ValidatePolicy(value);

				if (AllowUndo)
				{
					// The undo action is created before assignment so it records the previous
					// policy.
					UndoActionManager.RegisterUndoAction(new PropertyUndoAction(this, s_runPolicyName));
				}

				m_runPolicy = value;
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary>
		/// Gets or sets the definition comment.
		/// </summary>
        /// <remarks>
        /// This property is no longer used for <see cref="Definition"/> class. The value of this property will always be an empty string.
        /// </remarks>
		[Browsable(false)]
		public override string Comment
		{
			// Comment doesn't apply to public classes.
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		/// <summary> 
		/// Defines the unique name of the definition for reporting its results.
		/// </summary>
		/// <remarks>
		/// The <b>ReportingName</b> identifies the definition by a unique string other than the value of its 
		/// <see cref="NamedDefinition.Name">Name</see> property. Use this field to differentiate related definitions 
		/// that have test sequences or action lists which may potentially
		/// contain the same name.
		/// </remarks>
		[Description("Define the unique name for reporting results.")]
		[DefaultValue("")]
		public string ReportingName
		{
			get
			{
				return m_reportingName;
			}
			set
			{
				if (m_reportingName == value)
				{
					return;
				}

				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, s_reportingName));
				}

				m_reportingName = value;
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary>
		/// Defines the list of properties that control identify and control the valid list of values for a Sequence Parameter.
		/// </summary>
		/// <remarks>
		/// The <see cref="Agilent.TMFramework.Sequencing.Design.PropertyList"/> defines the context by which any 
		/// Sequence Parameters are identified, made available, and type-checked at connect-time or run-time.
		/// </remarks>
		[XmlArrayItem(IsNullable=false)]
		[Category("Value")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public PropertyList Properties
		{
			get
			{
				return m_properties;
			}
			set
			{
				if (m_properties == null && value == null)
				{
					return;
				}

				if (m_properties != null && m_properties.Equals(value))
				{
					return;
				}

				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, s_propertiesName));
				}

				if (m_properties != null)
				{
					// Unhooking the old list keeps its later edits from raising changes on this
					// definition.
					m_properties.DefinitionChanged -= new DefinitionChangeEventHandler(OnChildChanged);
				}

				m_properties = value;

				if (m_properties != null)
				{
					m_properties.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
				}

				// Unlike the FlowControls setter, this one raises a change event after swapping
				// the list.
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary>
		/// Defines all flow-control in the <see cref="SequenceDefinition"/>.
		/// </summary>
		/// <remarks>
		/// The <see cref="Agilent.TMFramework.Sequencing.Design.FlowControlList"/> defines all flow-control logic for 
		/// all component usage in a sequence.
		/// </remarks>
		[Browsable(false)]
		[XmlArrayItem(IsNullable=false)]
		public FlowControlList FlowControls
		{
			get
			{
				return m_flowControls;
			}
			set
			{
				if (m_flowControls == null && value == null)
				{
					return;
				}

				if (m_flowControls != null && m_flowControls.Equals(value))
				{
					return;
				}

				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, s_flowcontrolsName));
				}

				if (m_flowControls != null)
				{
					m_flowControls.DefinitionChanged -= new DefinitionChangeEventHandler(OnChildChanged);
				}

				m_flowControls = value;

				if (m_flowControls != null)
				{
					// A list assigned from outside is re-parented here; the Properties setter does
					// not do this.
					m_flowControls.Parent = this;
					m_flowControls.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
				}
			}
		}

		/// <summary>
		/// Represents this definition as a string.
		/// </summary>
		/// <returns>A string that represents this definition.</returns>
		public override string ToString()
		{
			// start with the definition name
			string typeName = "SequenceDefinition";

			// append the Reporting Name if it was specified
			// otherwise, append the Name 
			if (ReportingName != null && ReportingName.Length > 0)
			{
				typeName = ReportingName;
			}
			else if (Name != null && Name.Length > 0)
			{
				typeName = Name;
			}
			// append the RunPolicy only if it was specified
			if (RunPolicy != null && RunPolicy.Length > 0)
			{
				typeName = typeName + "; Policy = " + RunPolicy;
			}

			// append the number of test actions in the definition
			int itemCount = 0;
			// Example: Main with 3 items and Initialize with 2 gives "Name; 5 items".
			foreach (FlowControlDefinition fc in FlowControls)
			{
				foreach (NamedItemList itemList in fc.ItemLists)
				{
					// each item-list is a collection of test actions for that control flow scheme
					itemCount += itemList.Items.Count;
				}
			}

			// truncate to length of string in property window.
			return TruncateSummary(typeName + "; " + itemCount + " items");
		}

		/// <summary>
		/// Given a type ID string, returns the corresponding type.
		/// </summary>
		public static Type GetType(string typeID)
		{
			// A null or empty ID returns null without trying any lookup.
			if (typeID == null || typeID.Length == 0)
			{
				return null;
			}

			Type _type = null;

			// Try the standard type lookup first.
			_type = Type.GetType(typeID);
			if (_type != null)
			{
				return _type;
			}

			// Check Sequencing assembly...
			//
			Assembly assemblyReference = typeof(Sequence).Assembly;

			_type = assemblyReference.GetType(typeID);
			if (_type != null)
			{
				return _type;
			}

			// Check the assembly that holds the component types.
			assemblyReference = typeof(TmComponent).Assembly;

			_type = assemblyReference.GetType(typeID);
			if (_type != null)
			{
				return _type;
			}

			// Check the assembly that holds the configuration data service.
			assemblyReference = typeof(IConfigurationDataService).Assembly;

			_type = assemblyReference.GetType(typeID);

			if (_type != null)
			{
				return _type;
			}

			// Query host environment - Necessary for custom types even if new types have not been added to this framework.
			//
			ITypeResolutionService iTypeResolutionService = (ITypeResolutionService) TmDefaultServiceProvider.GetService(typeof(ITypeResolutionService));

			if (iTypeResolutionService != null)
			{
				_type = iTypeResolutionService.GetType(typeID);
			}

			if (_type != null)
			{
				return _type;
			}

			// Give up
			return _type;
		}

		/// <summary>
		/// Serializes this definition using the supplied <see cref="SequenceSerializer"/>.
		/// </summary>
		/// <param name="serializer">The <see cref="SequenceSerializer"/> engine that will be used to serialize this definition.</param>
		protected override void SerializeData(SequenceSerializer serializer)
		{
			// A file read from a newer data version may hold data this version drops, so the user
			// must confirm before saving; cancelling throws and aborts the save.
			if (s_newerDataVersionRead)
			{
				DialogResult cancel = MessageBox.Show(SR.GetString("DataSavePossibleDataLoss"),
					"Possible Data Loss", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

				if (cancel != DialogResult.OK)
				{
					throw new ApplicationException(SR.GetString("DataSaveCancelled"));
				}
			}

			// The version is written before any data so readers can check it first.
			serializer.SetDataVersion(typeof(SequenceDefinition).FullName, s_sequenceDefinitionVersion);
			
			// serialize the base class elements
			base.SerializeData(serializer);

			// serialize the elements of all the non-collection member variables
			serializer.AddValue(s_headerDefinitionName, m_header, false);
			// Only non-empty values are written; reading falls back to the field's current value
			// when the element is absent.
			if (m_runPolicy != string.Empty)
			{
				serializer.AddValue(s_runPolicyName, m_runPolicy, false);
			}

            if (m_reportingName != null && m_reportingName.Length > 0)
			{
                serializer.AddValue(s_reportingName, m_reportingName, false);
			}

			// serialize the elements of the collection member variables
			serializer.StartAddValue(s_propertiesName);
			foreach (PropertyDefinition e in m_properties)
			{
				serializer.AddValue(s_propertyDefinitionName, e, false);
			}
			serializer.StopAddValue(s_propertiesName);

			serializer.StartAddValue(s_flowcontrolsName);
			foreach (FlowControlDefinition e in m_flowControls)
			{
				serializer.AddValue(s_flowControlDefinitionName, e, false);
			}
			serializer.StopAddValue(s_flowcontrolsName);
		}

		/// <summary>
		/// Deserializes this definition using the supplied <see cref="SequenceSerializer"/>.
		/// </summary>
		/// <param name="serializer">The <see cref="SequenceSerializer"/> engine that will be used to deserialize this definition.</param>
		protected override void DeserializeData(SequenceSerializer serializer)
		{
			// watch for differences in the data version
			CheckVersion(serializer, s_sequenceDefinitionVersion, typeof(SequenceDefinition).FullName);

			// deserialize the base class elements
			base.DeserializeData(serializer);

			// deserialize all the non-collection elements
			m_header = (HeaderDefinition) serializer.GetValue(s_headerDefinitionName, typeof(HeaderDefinition));
			if (serializer.Contains(s_runPolicyName))
			{
				m_runPolicy = serializer.GetString(s_runPolicyName);
			}
            if (serializer.Contains(s_reportingName))
			{
                m_reportingName = serializer.GetString(s_reportingName);
			}

			// deserialize the elements of the collection member variables
			if (serializer.Contains(s_propertiesName))
			{
				// Properties read from a file are added without creating undo actions; the
				// existing list is appended to, not replaced.
				m_properties.AllowUndo = false;
				serializer.StartGetValue(s_propertiesName);
				while (serializer.Contains(s_propertyDefinitionName))
				{
					m_properties.Add((PropertyDefinition) serializer.GetValue(s_propertyDefinitionName, typeof(PropertyDefinition)));
				}
				serializer.StopGetValue(s_propertiesName);
				m_properties.AllowUndo = true;
			}

			if (serializer.Contains(s_flowcontrolsName))
			{
				serializer.StartGetValue(s_flowcontrolsName);
				// Loading replaces the default Main and Initialize flow controls with a fresh
				// list, so the file must supply them.
				m_flowControls = new FlowControlList();
				m_flowControls.Parent = this;
				m_flowControls.AllowUndo = false; // don't change the undo/redo stack when adding the flowcontrols
				// Reference validation is off while flow controls are added because they may
				// reference ones not yet read.
				this.Builder.AllowReferenceValidation = false;
				while (serializer.Contains(s_flowControlDefinitionName))
				{
					FlowControlDefinition definition = (FlowControlDefinition) serializer.GetValue(s_flowControlDefinitionName, typeof(FlowControlDefinition));
					m_flowControls.Add(definition);
				}
				m_flowControls.AllowUndo = true;
				// watch for events after deserialization
				m_flowControls.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
				this.Builder.AllowReferenceValidation = true;
				serializer.StopGetValue(s_flowcontrolsName);
			}
		}

		/// <summary>
		/// Deserializes the attributes of this definition using the supplied <see cref="SequenceSerializer"/>.
		/// </summary>
		/// <param name="serializer">The <see cref="SequenceSerializer"/> engine that will be used to deserialize the attributes of this definition.</param>
		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			// The flag is reset at the start of each load, so it reflects only the most recent
			// file read.
			s_newerDataVersionRead = false;

			CheckVersion(serializer, s_sequenceDefinitionVersion, typeof(SequenceDefinition).FullName);
			// deserialize the base class elements
			base.DeserializeAttributes(serializer);
		}

		/// <summary>
		/// Checks this definition for semantic and execution errors.
		/// </summary>
		/// <returns>A <see cref="ProblemList"/> that identifies all problems that were found during validation.</returns>
		public override ProblemList Validate()
		{
			ProblemList problemList = base.Validate();
			if (m_header != null)
			{
				ProblemList.Merge(ref problemList, m_header.Validate(), s_headerDefinitionName);
			}

			// validating policy.
			try
			{
				// Validate reports a bad policy as a problem instead of letting the exception
				// escape.
				ValidatePolicy(RunPolicy);
			} 
			catch (Exception ex)
			{
				Problem.Add(ref problemList, new ProblemExceptionWrapper(
					new ProblemLocation(s_runPolicyName, ProblemIdKind.Property), ex));
			}

			if (m_properties != null)
			{
				for (int i = 0; i < m_properties.Count; i++)
				{
					PropertyDefinition propertyDef = m_properties[i];
					// The index is passed so each problem points to the exact property.
					ProblemList.Merge(ref problemList, propertyDef.Validate(), s_propertiesName, i);
				}
			}

			if (m_flowControls != null)
			{
				for (int i = 0; i < m_flowControls.Count; i++)
				{
					FlowControlDefinition flowControlDef = m_flowControls[i];
					ProblemList.Merge(ref problemList, flowControlDef.Validate(), s_flowcontrolsName, i);
				}
			}

			return problemList;
		}

		/// <summary>
		/// Check if the specified policy string valid. Throw exceptions if it is invalid.
		/// </summary>
		/// <param name="policy">The policy to check.</param>
		/// <exception cref="DefinitionException">Thrown when the specified policy is invalid.</exception>
		private void ValidatePolicy(string policy)
		{
			// empty string is a valid policy used as Normal.
			if (policy == string.Empty)
			{
				// The empty string is the Normal policy and needs no check.
				return;
			}

			// This will validate the policy and throw applicable exceptions
			PolicyOverride policyOver = new PolicyOverride(policy, false);

			// this will close temporary slice opened by PolicyOverride.
			policyOver.Reset();
		}
	}
}
