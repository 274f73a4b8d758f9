using System;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// Base of the items (steps) that a <see cref="FlowControl"/> runs: it assembles the item when
	/// needed, runs it, and reports the item's changes of state as child state changes.
	/// </summary>
	/// <remarks>
	/// <para>An item reports each change of its own state through <see cref="ChildStateChanged"/>,
	/// with itself as the child: Running when it starts, then Completed, Stopped or Terminated;
	/// Paused while its flow control waits before it at a breakpoint or a step.</para>
	/// <para>While the item runs, the state changes of its <see cref="RunObject"/> (when that is a
	/// <see cref="TmExecutable"/>) are passed on through <see cref="TmExecutableStateChanged"/> and
	/// <see cref="TmExecutableChildStateChanged"/>, so the changes of nested flow controls and
	/// their items reach the root.</para>
	/// </remarks>
	public class SequenceItem : MarshalByRefObject, ITmExecutable, ITmComponent
	{
		#region Fields

		/// <summary>
		/// Whether the item runs; a disabled item is skipped by its flow control.
		/// </summary>
		protected bool m_enabled = true;

		private volatile bool m_breakEnabled;
		private volatile bool m_assemblyNeeded = true;
		private volatile StepKind m_stepRequested = StepKind.None;
		private volatile TmExecutableState m_state = TmExecutableState.NotExecuting;
		private Outcome m_itemOutcome = Outcome.Unspecified;
		private string m_locator;
		private string m_reportingName;
		/// <summary>
		/// The object the item acts on (host object, flow control, checker); null for none.
		/// </summary>
		private object m_runObject;
		/// <summary>
		/// The run object whose events are followed; only set while the item runs.
		/// </summary>
		private TmExecutable m_hookedRunObject;
		/// <summary>
		/// True from the end of the assembly to the end of the run: the run object's events are
		/// followed only then.
		/// </summary>
		private bool m_running;

		#endregion

		#region Construction

		/// <summary>
		/// Creates an item; its locator and reporting name start as the type name.
		/// </summary>
		public SequenceItem()
		{
			m_locator = GetType().Name;
			m_reportingName = GetType().Name;
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised when the state of this item, of its run object or of one of the run object's
		/// children changes.
		/// </summary>
		public event TmExecutableChildStateChangeEventHandler ChildStateChanged;

		#endregion

		#region Public properties

		/// <summary>
		/// The path that identifies this item in the results.
		/// </summary>
		public string Locator
		{
			get { return m_locator; }
			set { m_locator = value; }
		}

		/// <summary>
		/// The name under which the item reports its results.
		/// </summary>
		public string ReportingName
		{
			get { return m_reportingName; }
			set { m_reportingName = value; }
		}

		/// <summary>
		/// Whether the item runs; a disabled item is skipped.
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
		}

		/// <summary>
		/// Whether the run pauses before this item.
		/// </summary>
		public bool BreakEnabled
		{
			get { return m_breakEnabled; }
			set { m_breakEnabled = value; }
		}

		/// <summary>
		/// True when the item must be assembled (again) before it runs: at first, after Clear and
		/// whenever its definition changed.
		/// </summary>
		public bool AssemblyNeeded
		{
			get { return m_assemblyNeeded; }
			set { m_assemblyNeeded = value; }
		}

		/// <summary>
		/// The step request handed to this item by its flow control. An item that runs a nested
		/// flow control hands it on and clears it; an item that does not use it leaves it, and
		/// the flow control takes it back after the run.
		/// </summary>
		public StepKind StepRequested
		{
			get { return m_stepRequested; }
			set { m_stepRequested = value; }
		}

		/// <summary>
		/// The object the item acts on (a host object, a flow control, a checker); null for none.
		/// </summary>
		public object RunObject
		{
			get { return m_runObject; }
		}

		/// <summary>
		/// The current state of the item.
		/// </summary>
		public TmExecutableState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// The verdict of the last run: Unspecified for an item that gives none, Error when the
		/// item threw, Terminated when it was aborted; a checking item sets Pass or Fail.
		/// </summary>
		public Outcome ItemOutcome
		{
			get { return m_itemOutcome; }
			protected set { m_itemOutcome = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Runs the item: assembles it when needed, then <see cref="UserRun"/>. An item that
		/// cannot be assembled (<see cref="UserAssemble"/> returns false) is not run. Exceptions
		/// are thrown on after the item has ended Stopped or Terminated.
		/// </summary>
		public void Run()
		{
			m_itemOutcome = Outcome.Unspecified;
			SetState(TmExecutableState.Running);

			try
			{
				if (m_assemblyNeeded)
				{
					if (UserAssemble())
						m_assemblyNeeded = false;
				}

				m_running = true;
				HookRunObject();

				if (!m_assemblyNeeded)
					UserRun();
			}
			catch (StoppedException)
			{
				SetState(TmExecutableState.Stopped);
				throw;
			}
			catch (AbortedException)
			{
				m_itemOutcome = Outcome.Terminated;
				SetState(TmExecutableState.Terminated);
				throw;
			}
			catch (Exception)
			{
				m_itemOutcome = Outcome.Error;
				SetState(TmExecutableState.Terminated);
				throw;
			}
			finally
			{
				m_running = false;
				UnhookRunObject();
			}

			// A nested flow control that was stopped or aborted ends its run without throwing; the
			// item ends the same way.
			SequenceExecutable nested = m_runObject as SequenceExecutable;
			if (nested != null && nested.State == TmExecutableState.Stopped)
			{
				SetState(TmExecutableState.Stopped);
			}
			else if (nested != null && nested.State == TmExecutableState.Terminated)
			{
				if (m_itemOutcome == Outcome.Unspecified)
					m_itemOutcome = nested.Outcome;
				SetState(TmExecutableState.Terminated);
			}
			else
			{
				SetState(TmExecutableState.Completed);
			}
		}

		/// <summary>
		/// Returns the item to its initial state: unassembled, without run object or outcome.
		/// </summary>
		public virtual void Clear()
		{
			m_assemblyNeeded = true;
			m_itemOutcome = Outcome.Unspecified;
			SetRunObject(null);
			SetState(TmExecutableState.NotExecuting);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Binds the item to what it acts on. Called by Run when <see cref="AssemblyNeeded"/>.
		/// </summary>
		/// <returns>True when the item is assembled and can run.</returns>
		protected virtual bool UserAssemble()
		{
			return true;
		}

		/// <summary>
		/// Does the work of the item. Called by Run once the item is assembled.
		/// </summary>
		protected virtual void UserRun()
		{
		}

		/// <summary>
		/// Sets the object the item acts on. While the item runs, the state changes of a
		/// <see cref="TmExecutable"/> run object are passed on.
		/// </summary>
		/// <param name="runObject">The new run object, or null.</param>
		protected void SetRunObject(object runObject)
		{
			UnhookRunObject();
			m_runObject = runObject;
			if (m_running)
				HookRunObject();
		}

		/// <summary>
		/// Called when the state of the run object changes: passed on as a change of a child,
		/// with the run object as the sender and the child.
		/// </summary>
		/// <param name="sender">The run object.</param>
		/// <param name="e">Its change of state.</param>
		protected virtual void TmExecutableStateChanged(object sender, TmExecutableStateChangeEventArgs e)
		{
			TmExecutableChildStateChanged(sender, new TmExecutableChildStateChangeEventArgs((ITmExecutable) sender, e.PreviousState, e.State));
		}

		/// <summary>
		/// Called when the state of a child of the run object changes (and by the derived items
		/// for the changes they pass on): raises <see cref="ChildStateChanged"/> with the given
		/// sender.
		/// </summary>
		/// <param name="sender">The object passed on as the sender.</param>
		/// <param name="e">The change of state of the child.</param>
		protected virtual void TmExecutableChildStateChanged(object sender, TmExecutableChildStateChangeEventArgs e)
		{
			TmExecutableChildStateChangeEventHandler handler = ChildStateChanged;
			if (handler != null)
				handler(sender, e);
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Moves the item to a state and reports the change (with the item as the child) when the
		/// state changed. Used by the item's own run and by its flow control at a pause.
		/// </summary>
		internal void SetState(TmExecutableState state)
		{
			TmExecutableState previous = m_state;
			m_state = state;
			if (previous != state)
				TmExecutableChildStateChanged(this, new TmExecutableChildStateChangeEventArgs(this, previous, state));
		}

		#endregion

		#region Private methods

		private void HookRunObject()
		{
			TmExecutable executable = m_runObject as TmExecutable;
			if (executable == null || executable == m_hookedRunObject)
				return;

			UnhookRunObject();
			m_hookedRunObject = executable;
			executable.StateChanged += new TmExecutableStateChangeEventHandler(TmExecutableStateChanged);
			executable.ChildStateChanged += new TmExecutableChildStateChangeEventHandler(TmExecutableChildStateChanged);
		}

		private void UnhookRunObject()
		{
			TmExecutable executable = m_hookedRunObject;
			if (executable == null)
				return;

			m_hookedRunObject = null;
			executable.StateChanged -= new TmExecutableStateChangeEventHandler(TmExecutableStateChanged);
			executable.ChildStateChanged -= new TmExecutableChildStateChangeEventHandler(TmExecutableChildStateChanged);
		}

		#endregion
	}
}
