using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMFramework.Configuration;
using Agilent.TMFramework.ResultsManagement;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>Class which contains an entire sequence runtime.</summary>
	/// <remarks>This object is the root of the sequence runtime.  It contains all the information to describe
	/// and instantiate a complete sequence.  It manages running, stepping, pausing, and resuming of
	/// itself and also contains the definition of the sequence.  The definition is built with
	/// the sequence designer through the class inheritance structure.</remarks>
	public sealed class SequenceRuntime : Sequence
	{
		private SequenceDefinition m_definition;
		private SortedList m_flowControls;
		private SortedList m_properties;
		private SequenceApplication m_application;
		/// <summary>
		/// Set when the definition raises DefinitionChanged; while true, setup and run throw
		/// instead of using a stale tree.
		/// </summary>
		private bool m_needReassembly;
		/// <summary>
		/// Incremented once per Dispose call; nonzero means disposed, and Pause and Resume then do
		/// nothing.
		/// </summary>
		private int m_disposeCount;

		/// <summary>Constructor which creates and initializes the sequence runtime.</summary>
		/// <param name="container">The tm container to add this component to.</param>
		public SequenceRuntime(IContainer container) : base (container)
		{
			m_runPolicy = String.Empty;
			// force rebuild of the properties (since we overrode the method with this type)
			InitializeProperties();
		}		

		/// <summary>Constructor which creates and initializes the sequence runtime.</summary>
		public SequenceRuntime() 
		{
			m_runPolicy = String.Empty;
			// force rebuild of the properties (since we overrode the method with this type)
			InitializeProperties();
		}

		/// <summary>Helper method to allow easier indexing.</summary>
		private ISequenceControl GetFlowControl(string name)
		{
			if (m_flowControls == null)
				return null;
			return (ISequenceControl) m_flowControls[name];
		}

		/// <summary>Creates a new set of properties for this sequence runtime.</summary>
		/// <remarks>When runtime components are constructed they should also build their own functionally correct instance
		/// of Properties.  That way the Children references will be correct, the current values will be
		/// obvious, and they can be executed standalone.</remarks>
		protected override void InitializeProperties()
		{			
			// Each collection is created only if absent, so repeated calls keep existing contents.
			if (m_properties == null)
				m_properties = new SortedList();

			if (m_flowControls == null)
				m_flowControls = new SortedList();

			if (m_application == null)
				m_application = new SequenceApplication(this);

			base.InitializeProperties();
		}

		/// <summary>Creates a new flow control based upon a SequenceDefinition.flowControlDefinition.</summary>
		/// <param name="flowControlDefinition">The definition to base the new flow control upon.</param>
		/// <remarks>This function calls CreateFlowControl on the definition to build the flow control.</remarks>
		private void AddFlowControl(FlowControlDefinition flowControlDefinition)
		{
			FlowControl flowControl = flowControlDefinition.CreateFlowControl(); //control definitions unfortunately are all loaded into base FlowControl type
			flowControl.Root = this;
			// Stored and added to Components under the full name, but GetFlowControl later looks
			// up by the short name, so the two must match for the lookup to succeed.
			m_flowControls[flowControlDefinition.FullName] = flowControl;
			Components.Add(flowControl, flowControlDefinition.FullName);
		}

		/// <summary>Builds a sequence runtime instance from the sequence definition object.</summary>
		/// <remarks>
		/// Major steps:
		/// 1. Setup
		/// 2. Create flow controls
		/// 3. Reify components
		/// 4. Setup connections between flow controls and sequence items
		/// 5. Execute optional initializer flow control
		///	</remarks>
		protected override void UserAssemble() 
		{		
			if (Definition == null)
				return;

			// A locator still equal to the type name is treated as unset and replaced with the
			// initial results path.
			if (Locator == this.GetType().Name)
				Locator = ResultsHelper.InitialAbsolutePath();

			ISequenceControl flowControl1 = null;        

			// Make flow control objects (Only create 'em don't hook 'em up
			foreach (FlowControlDefinition flowControlDefinition in Definition.FlowControls) 
			{	
				AddFlowControl(flowControlDefinition);
				flowControl1 = GetFlowControl(flowControlDefinition.Name);
				string flowControlResultsPath = ResultsHelper.AppendFieldPath(Locator, flowControlDefinition.Name);
				((TmComponent) flowControl1).Locator = flowControlResultsPath;
				((TmComponent) flowControl1).ReportingName = flowControlDefinition.Name;

				foreach (NamedItemList itemList in flowControlDefinition.ItemLists) 
				{
					string itemListResultsPath = flowControlResultsPath;
					// The list named "Items" shares the flow control's path; any other list adds
					// its own path level.
					if (itemList.Name != "Items")
						itemListResultsPath = ResultsHelper.AppendFieldPath(itemListResultsPath, itemList.Name);

					foreach (SequenceItemDefinition sequenceItemDefinition in itemList.Items) 
					{
						SequenceItemRuntime itemRuntime = null;
						itemRuntime = sequenceItemDefinition.CreateItemRuntime(); 
						itemRuntime.ReportingName = sequenceItemDefinition.Name;
						itemRuntime.Locator = ResultsHelper.AppendFieldPath(itemListResultsPath, sequenceItemDefinition.Name);
						itemRuntime.Definition = sequenceItemDefinition;
						itemRuntime.RuntimeRoot = this;
						((FlowControl) flowControl1).AddSequenceItem(itemList.Name, itemRuntime);
					}
				}
			}			

			// Properties and components
			foreach (PropertyDefinition property in Definition.Properties) 
			{
				object value = null;
			
				// The "App" property is always bound to this runtime's SequenceApplication,
				// overriding any stored value and writing it back into the definition.
				if (property.Name == "App")
				{
					ElementValue setRuntimeAppObject = property.CurrentValue;
					value = m_application;
					setRuntimeAppObject.SetValue(m_application);
				}
				else
				{
					if (property.CurrentValue != null && property.CurrentValue.Kind != TextKind.NullValue) 
						value = property.CurrentValue.GetValue();
					
					// Component values are added under the property's full name so they join this
					// runtime's component container.
					if (value is IComponent) 
						Components.Add((IComponent) value, property.FullName);
				}

				SequenceProperty doctoredProperty = new SequenceProperty(property.TypeId);
				doctoredProperty.SetValue(value);  // if any flow controls use doctoredProperty, they will be synchronized with doctoredProperty which was set with CurrentValue by editor
				// Keyed by full name here, while the copy helpers look up by short name; unmatched
				// entries are skipped there.
				m_properties[property.FullName] = doctoredProperty;
			}
					
			// Once the flow controls exist we can use them to hook up the items
			m_mainFlowControl = (FlowControl) GetFlowControl("Main");

			// let sequence make the final connections
			base.UserAssemble();

			// Run Initialize flow control
			FlowControl initializedFlowControl = GetFlowControl("Initialize") as FlowControl;
			if (initializedFlowControl != null)
			{
				PolicyOverride policyOverride = null;
				try
				{
					initializedFlowControl.StateChanged += new TmExecutableStateChangeEventHandler(TmExecutableStateChanged);
					initializedFlowControl.ChildStateChanged += new TmExecutableChildStateChangeEventHandler(TmExecutableChildEventListener);

					// The initializer sees the definition's current values, and its results are
					// written back afterwards.
					GetDefinitionPropertyValues();

					// Without an explicit run policy the initializer runs under the
					// "Initialization" policy.
					if (initializedFlowControl.RunPolicy != String.Empty)
						policyOverride = new PolicyOverride(initializedFlowControl.RunPolicy, true);
					else
						policyOverride = new PolicyOverride("Initialization", true);

					// run it
					initializedFlowControl.StepRequested = StepRequested;
					// Any pending step request is handed to the initializer and cleared here, so
					// it is consumed by initialization rather than the main run.
					StepRequested = StepKind.None;
					initializedFlowControl.Run();
					StepRequested = initializedFlowControl.StepRequested;  // need the result back to see if Step was pressed
					initializedFlowControl.StepRequested = StepKind.None;  // make sure separate init is really separate from main sequence

					ReturnRuntimePropertyValues();
				}
				finally
				{
					// The finally block restores the policy and unhooks handlers even when the
					// initializer throws.
					if (policyOverride != null)
						policyOverride.Reset();
					
					initializedFlowControl.StateChanged -= new TmExecutableStateChangeEventHandler(TmExecutableStateChanged);
					initializedFlowControl.ChildStateChanged -= new TmExecutableChildStateChangeEventHandler(TmExecutableChildEventListener);
				}
			}

			// Assembled from the definition as it is now.
			m_needReassembly = false;
		}

		/// <summary>Setup the runtime sequence tree before running.</summary>
		protected override void UserSetup() 
		{
			if (m_needReassembly)
				throw new ArgumentException(SR.GetString("RuntimeNeedsReassemblyForSetup"));
            
			base.UserSetup();
		}

		/// <summary>Clears the runtime sequence tree after running.</summary>
		protected override void UserClear(bool toUnassembled) 
		{
			if (m_flowControls != null) 
			{
				ISequenceControl flowControl;
				foreach (DictionaryEntry entry in m_flowControls) 
				{
					flowControl = (ISequenceControl) entry.Value;
					// Only flow controls that ended Terminated or Stopped are cleared; completed
					// or running ones are left as they are.
					if (((TmExecutable) flowControl).State == TmExecutableState.Terminated || ((TmExecutable) flowControl).State == TmExecutableState.Stopped)
						((ITmComponent) flowControl).Clear();
				}
			}

			base.UserClear(toUnassembled);
		}

		/// <summary>Run the runtime sequence tree.</summary>
		/// <remarks>
		/// Mandatory TmExecutable method and standard interface description.
		/// This method will run the sequence and return when finished.
		/// Can be aborted by Terminate.
		///
		/// UserCanRun, UserSetup, and UserRun are "hooks" where the user can insert useful operations.
		/// </remarks>
		protected override void UserRun() 
		{
			if (m_needReassembly)
				throw new ArgumentException(SR.GetString("RuntimeNeedsReassemblyForRun"));

			GetDefinitionPropertyValues();
         
			PolicyOverride policyOverride = null; 
			try
			{
				// override utility pump policy until after DP so inspect() calls from within data plugins
				// will pump messages
				if (RunPolicy != String.Empty)
					policyOverride = new PolicyOverride(RunPolicy, true);

				base.UserRun();
			}
			finally
			{
				if (policyOverride != null)
					policyOverride.Reset();

				// Runs in finally so values produced before a failure still reach the definition.
				ReturnRuntimePropertyValues();
			}
		}

		/// <summary>Pauses all flow controls in the runtime sequence tree.</summary>
		public override void Pause() 
		{
			if (m_disposeCount > 0)
				return;
			
			// Values are pushed to the definition before pausing so observers see current values
			// while paused.
			ReturnRuntimePropertyValues();	// Just in case children are running on separate threads...
			base.Pause();					// this should pause all the children for us		
		}

		/// <summary>Resumes all flow controls in the runtime sequence tree.</summary>
		public override void Resume() 
		{
			if (m_disposeCount > 0)
				return;
			
			base.Resume();

			FlowControl flowControl;
			foreach (FlowControlDefinition flowControlDefinition in Definition.FlowControls) 
			{ 
				flowControl = FlowControls[flowControlDefinition.Name] as FlowControl;
				// Only default-use flow controls that are actually paused are resumed, which
				// excludes the initializer; the pending step request goes to each and is cleared.
				if (flowControlDefinition.Use == FlowControlUse.Standard && flowControl.State == TmExecutableState.Paused) 
				{ 
					flowControl.StepRequested = StepRequested;
					StepRequested = StepKind.None;
					flowControl.Resume();
				} 
			}
		}

		private void ReturnRuntimePropertyValues()
		{
			SequenceProperty doctoredProperty = null;
			PropertyDefinition designerProperty = null;
			for (int i=0; i<Definition.Properties.Count; i++)
			{
				designerProperty = Definition.Properties[i];
				doctoredProperty = (SequenceProperty) m_properties[designerProperty.Name];
				if (doctoredProperty == null)
					continue;	// properties collection can contain extra property if there is a property instance specific to this runtime (like Sequence.App)
				
				designerProperty.CurrentValue.SetValue(doctoredProperty.GetValue(null));
            }
		}

		private void GetDefinitionPropertyValues()
		{
			SequenceProperty doctoredProperty = null;
			PropertyDefinition designerProperty = null;
			for (int i=0; i<Definition.Properties.Count; i++)
			{
				designerProperty = Definition.Properties[i];
				doctoredProperty = (SequenceProperty) m_properties[designerProperty.Name];
				if (doctoredProperty == null)
					continue;	// properties collection can contain extra property if there is a property instance specific to this runtime (like Sequence.App)

				doctoredProperty.SetValue(designerProperty.CurrentValue.GetValue());
			}
		}

		/// <summary>Is the sequence tree currently executing?</summary>
		/// <returns>True if sequence is still executing and not finished.</returns>
		public bool IsExecuting() 
		{
			TmExecutableState state = State;
			// A completed run still counts as executing unless it was terminated or auto-cleanup
			// is off.
			if ( (state == TmExecutableState.Completed) && ((Outcome == Outcome.Terminated) || (AutoCleanup == false)) )
				return false;

			if (state == TmExecutableState.Stopped)
				return false;

			if (state == TmExecutableState.Idle)
				return false;

			if (state == TmExecutableState.Terminated)
				return false;

			return true;
		}

		/// <summary>Default definition.</summary>
		public SequenceDefinition Definition 
		{
			get 
			{
				return m_definition;			
			}
			set 
			{
				// Unhooks from the old definition so its later changes no longer flag this runtime
				// for reassembly.
				if (m_definition != null) 
					m_definition.DefinitionChanged -= new DefinitionChangeEventHandler(DefinitionChanged);

				m_definition = value;

				if (m_definition != null )
					m_definition.DefinitionChanged += new DefinitionChangeEventHandler(DefinitionChanged);
			}
		}

		private void DefinitionChanged(object sender, DefinitionChangeEventArgs e) 
		{
			m_needReassembly = true;
		}

		/// <summary>An optional policy to run the sequence or init phase with.</summary>
		public string RunPolicy
		{
			get {return m_runPolicy;}
			set {m_runPolicy = value;}
		}

		/// <summary>List of current flow controls in the sequence.</summary>
		public SortedList FlowControls 
		{
			get 
			{
				return m_flowControls;
			}
		}

		/// <summary>List of current properties in the sequence (global to all flow controls).</summary>
		public SortedList Properties 
		{
			get 
			{
				return m_properties;
			}
		}

		/// <summary>Object used to cache resources on behalf of the sequence.</summary>
		public SequenceApplication Application
		{
			get {return m_application;}
		}


		/// <summary>User dispose and event unhooking.</summary>
		protected override void Dispose(bool disposing) 
		{
			// Because we are calling Close in the DP close dialog this can get called twice
			// first from the Close and then the form calls it back.
			if (System.Threading.Interlocked.Increment(ref m_disposeCount) != 1)
				return;

			if (disposing) 
			{
				if (m_definition != null)
					m_definition.DefinitionChanged -= new DefinitionChangeEventHandler(DefinitionChanged);

				if (m_flowControls != null) 
				{
					m_flowControls.Clear();
					m_flowControls = null;
				}

				if (m_properties != null) 
				{
					IDisposable value = null;
					foreach (DictionaryEntry entry in m_properties) 
					{
						if (entry.Value is IDisposable) 
						{
							value = (IDisposable) entry.Value;
							value.Dispose();					
						}
					}
					m_properties.Clear();
					m_properties = null;
				}
			}

			base.Dispose(disposing);					
		}

		/// <summary>
		/// Set to empty by both constructors; empty means no policy override is applied.
		/// </summary>
		private string m_runPolicy;
	}
}
