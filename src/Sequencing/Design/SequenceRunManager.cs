using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>Non-visual object that controls the running of a sequence within the current application.</summary>
	public class SequenceRunManager : Component
	{
		// Data members
		private SequenceHost m_sequenceHost;
		private NamedValueList m_sequenceProperties = new NamedValueList();
		
		/// <summary>
		/// Also used as the lock object for the name, so every replacement swaps the monitor;
		/// readers and the child-state handler may lock different string instances.
		/// </summary>
		private string m_currentItemName = "<None>";
		private Form m_topLevelForm;

		/// <summary>Initializes a new instance of the SequenceRunManager class.</summary>
		public SequenceRunManager()
		{
			m_sequenceHost = new SequenceHost();
			m_sequenceHost.SequenceRuntimeStateChanged += new TmExecutableStateChangeEventHandler(m_sequencHost_SequenceRuntimeStateChanged);
			m_sequenceHost.SequenceRuntimeChildStateChanged += new TmExecutableChildStateChangeEventHandler(m_sequenceHost_SequenceChildStateChanged);
		}

		/// <summary>Releases the unmanaged resources used by the Component and optionally releases the managed resources.</summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_sequenceHost != null)
				{
					m_sequenceHost.SequenceRuntimeStateChanged -= new TmExecutableStateChangeEventHandler(m_sequencHost_SequenceRuntimeStateChanged);
					m_sequenceHost.SequenceRuntimeChildStateChanged -= new TmExecutableChildStateChangeEventHandler(m_sequenceHost_SequenceChildStateChanged);

					m_sequenceHost.Dispose();
					m_sequenceHost = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>The current outcome of the sequence run.</summary>
		public Outcome Outcome
		{
			get {return m_sequenceHost.SequenceRuntimeOutcome;}
		}

		/// <summary>The current state of the sequence executable.</summary>
		public TmExecutableState State
		{
			get {return m_sequenceHost.SequenceRuntimeState;}
		}

		/// <summary>A list of sequence properties and their current values.</summary>
		public NamedValueList SequenceProperties
		{
			get {return m_sequenceProperties;}
		}
	
		/// <summary>The file name of the sequence definition currently loaded.</summary>
		public string SequenceFileName
		{
			get {return m_sequenceHost.DefinitionFileName;}
		}

		/// <summary>The name of the sequence definition currently loaded.</summary>
		public string SequenceName
		{
			get {return m_sequenceHost.Definition != null ? m_sequenceHost.Definition.Name : "";}
		}

		/// <summary>The description of the sequence definition currently loaded.</summary>
		public string SequenceDescription
		{
			get {return m_sequenceHost.Definition != null ? m_sequenceHost.Definition.Header.Description : "<No Sequence Loaded>";}
		}

		/// <summary>The top-leve form of the application that owns this instance that the sequencer might need to respond to. <b>Windows Forms Only</b></summary>
		public Form TopLevelForm
		{
			get {return m_topLevelForm;}
			set {m_topLevelForm = value;}
		}

		/// <summary>The text name of the current top level sequence item that is running.</summary>
		public string CurrentItemName
		{
			get 
			{
				lock (m_currentItemName)
				{
					string itemName = m_currentItemName;
					return itemName;
				}
			}
		}

		/// <summary>Is the sequence currently running?</summary>
		public bool IsSequenceRunning
		{
			get {return m_sequenceHost.IsSequenceRuntimeRunning();}
		}

		/// <summary>Clears the current sequence executable.</summary>
		public void Clear()
		{
 			m_sequenceHost.ClearSequenceRuntime();
		}

		/// <summary>Starts running the current sequence definition.</summary>
		public void BeginRun()
		{
			if (m_sequenceHost.Definition == null)
				return;

			// A terminated runtime is cleared first so the run below starts from a fresh runtime
			// rather than the terminated one.
			if (m_sequenceHost.SequenceRuntimeState == TmExecutableState.Terminated)
				m_sequenceHost.ClearSequenceRuntime();
			
			if (m_sequenceHost.IsSequenceRuntimeRunning())
			{	
				// If the running sequence refuses to stop, the new run is abandoned and overrides
				// are not copied in.
				if (!m_sequenceHost.StopSequenceRuntime(m_topLevelForm, false))
					return;			
			}

			// Overrides must be written into the definition before the runtime starts, because the
			// runtime pulls definition values when it runs.
			CopyInPropertyOverrides();
			m_sequenceHost.RunSequenceRuntime(m_topLevelForm);			
		}

		/// <summary>Runs the current sequence and blocks while the sequence is running.</summary>
		/// <remarks>This will block the calling thread until the runtime state changes to a Stopped, Completed, or Terminated state.
		/// <para>The calling thread pumps all Application messages while waiting for the run to complete.</para>
		/// </remarks>
		public void Run()
		{
			if (m_sequenceHost.Definition == null)
				return;

			// The last run's end state is cleared first, as BeginRun clears a Terminated one, so
			// the loop below waits for the end of the run started here.
			if (State == TmExecutableState.Completed || State == TmExecutableState.Stopped)
				m_sequenceHost.ClearSequenceRuntime();
			BeginRun();

			// Any state other than Stopped, Completed or Terminated counts as still running,
			// including Paused, so a paused run keeps this loop spinning.
			while (State != TmExecutableState.Stopped && State != TmExecutableState.Completed && State != TmExecutableState.Terminated)
			{
				// Pumping messages keeps the UI responsive and lets state-change callbacks
				// marshalled through Invoke run on this thread; without it a UI-thread caller
				// could deadlock.
				Application.DoEvents();
				Thread.Sleep(100);
			}

			// Values are copied back after every finish, including Stopped, which the state-change
			// handler does not copy on.
			CopyOutCurrentPropertyValues();
		}

		/// <summary>Stops running the current sequence definition.</summary>
		public void Stop()
		{	
			if (m_sequenceHost.Definition == null)
				return;
	
			m_sequenceHost.StopSequenceRuntime(m_topLevelForm, false);
		}

		/// <summary>Loads a new or different sequence definition.</summary>
		/// <param name="sequenceFileName">The file to load.</param>
		/// <returns>True if loaded, false otherwise.</returns>
		public bool Load(string sequenceFileName)
		{
			bool loaded = m_sequenceHost.LoadDefinition(sequenceFileName);
			if (loaded)
				UpdateProperties();
			return loaded;
		}

		/// <summary>Unload the current sequence definition.</summary>
		/// <returns>True if unloaded, false otherwise.</returns>
		public bool Unload()
		{
			return m_sequenceHost.DeleteDefinition();
		}
	
		private void UpdateProperties()
		{
			// Overrides from a previously loaded definition are discarded.
			m_sequenceProperties.Clear();

			if (m_sequenceHost.Definition != null)
			{
				foreach (PropertyDefinition definition in m_sequenceHost.Definition.Properties)
				{					
					// Only global, public properties are exposed for override.
					if (definition.IsGlobal() && definition.Access == Access.Public)
					{
						NamedValue property = new NamedValue();
						property.Name = definition.Name;
						property.TypeId = definition.TypeId;
						
						// Set the override value, if it's non-null we'll use that later to overrided the current value
						SetOverridePropertyValue(property, definition.DefaultValue);
						
						property.Direction = ReferenceDirection.InOut;
						m_sequenceProperties.Add(property);										
					}
				}
			}
		}

		private void CopyInPropertyOverrides()
		{
			// Nothing to copy when no properties are exposed or no definition is loaded.
			if (m_sequenceProperties.Count == 0 || m_sequenceHost.Definition == null || m_sequenceHost.Definition.Properties == null)
				return;

			foreach (NamedValue overrideProperty in m_sequenceProperties)
			{
				// Matching is by name, so an override whose name no longer exists in the
				// definition is silently skipped.
				PropertyDefinition property = m_sequenceHost.Definition.Properties.Find(overrideProperty.Name) as PropertyDefinition;
				if (property != null)
					property.CurrentValue.SetValue(overrideProperty.GetValue());
			}
		}

		private void CopyOutCurrentPropertyValues()
		{
			if (m_sequenceProperties.Count == 0 || m_sequenceHost.Definition == null || m_sequenceHost.Definition.Properties == null)
				return;

			// Walks every definition property but only updates those exposed in the override list.
			foreach (PropertyDefinition property in m_sequenceHost.Definition.Properties)
			{
				NamedValue overrideProperty = m_sequenceProperties.Find(property.Name) as NamedValue;
				if (overrideProperty != null)
					SetOverridePropertyValue(overrideProperty, property.CurrentValue);
			}
		}

		private void SetOverridePropertyValue(NamedValue overrideProperty, ElementValue newValue)
		{
			// A missing value, a null value or a value of kind None all clear the override to
			// null; otherwise the value is carried as text.
			if (newValue == null || newValue.GetValue() == null || newValue.Kind == TextKind.NullValue)
				overrideProperty.SetValue(null);
			else
				overrideProperty.Text = newValue.Text;
		}

		private void m_sequencHost_SequenceRuntimeStateChanged(object sender, TmExecutableStateChangeEventArgs data)
		{
			// With no subscribers nothing is done, including the copy-out of final values.
			if (SequenceStateChange != null)
			{
				// Make sure we are on the correct thread if we are calling back to the main form...
				// Note the form can explicitly be null (meaning there is no form)
				if (TopLevelForm != null && TopLevelForm.InvokeRequired)
				{
					// Re-enters this handler on the form's thread so both the copy-out and the
					// event run there; Invoke blocks the runtime thread until they finish.
					TopLevelForm.Invoke(new TmExecutableStateChangeEventHandler(m_sequencHost_SequenceRuntimeStateChanged), new object[] {sender, data});
					return;
				}

				// Final values are copied out only for Completed and Terminated, not Stopped.
				if (data.State == TmExecutableState.Completed || data.State == TmExecutableState.Terminated)
					CopyOutCurrentPropertyValues();

				SequenceStateChange(sender, data);
			}
		}

		private void m_sequenceHost_SequenceChildStateChanged(object sender, TmExecutableChildStateChangeEventArgs data)
		{
			// Keep track of the most recently changed object
			if (data.ChildObject != null)
			{
				lock (m_currentItemName)
				{
					// A completed child resets the name to "<None>"; any other state records that
					// child's locator.
					if (data.State == TmExecutableState.Completed)
						m_currentItemName = "<None>";
					else
						m_currentItemName = ((ITmComponent) data.ChildObject).Locator;
				}
			}
		}

		/// <summary>An event that is raised whenever the current sequence's state has changed.</summary>
		public event TmExecutableStateChangeEventHandler SequenceStateChange;
	}
}
