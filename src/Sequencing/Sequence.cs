using System;
using System.ComponentModel;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// Base of the sequence runtime: runs the main flow control, raises the changes of state of its
	/// flow controls and their items as child state changes, and keeps the statistics of the run.
	/// </summary>
	/// <remarks>
	/// <para>The derived runtime builds the flow controls, sets <see cref="m_mainFlowControl"/> and
	/// calls <see cref="UserAssemble"/>, which listens to the main flow control; it hooks any other
	/// flow control it runs to <see cref="TmExecutableStateChanged"/> and
	/// <see cref="TmExecutableChildEventListener"/> itself.</para>
	/// <para>When the flow control that runs pauses (a breakpoint or a step), the sequence moves
	/// to Pausing (see <see cref="TmExecutable.Pause"/>), the state in which it can be resumed or
	/// stepped. <see cref="Resume"/> resumes the sequence and, when the pause was reached below
	/// that flow control, hands it the step request and resumes it; a flow control that is Paused
	/// itself (it waits before one of its own items) is resumed by the derived runtime, which
	/// hands it the step request.</para>
	/// <para>The statistics count the items of the last run: those that completed, passed and
	/// failed, and keep the locators of the last failing item, of the first item that ended in an
	/// error and of the item last started.</para>
	/// </remarks>
	public class Sequence : SequenceExecutable
	{
		#region Fields

		/// <summary>
		/// The flow control that a run runs; set by the derived runtime before it calls
		/// <see cref="UserAssemble"/>.
		/// </summary>
		protected FlowControl m_mainFlowControl;

		/// <summary>
		/// The main flow control whose events are followed.
		/// </summary>
		private FlowControl m_hookedMainFlowControl;

		/// <summary>
		/// The flow control that runs now (the main one, or one the derived runtime runs and
		/// listens to, such as the initializer); Pause and Resume are passed on to it.
		/// </summary>
		private volatile FlowControl m_activeFlowControl;

		private int m_runCount;
		private int m_passingItems;
		private int m_failingItems;
		private int m_completedItems;
		private string m_lastFailingLocator = String.Empty;
		private string m_firstErrorLocator = String.Empty;
		private SequenceItem m_currentSequenceItem;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the sequence.
		/// </summary>
		public Sequence()
		{
		}

		/// <summary>
		/// Creates the sequence and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the sequence joins.</param>
		public Sequence(IContainer container)
			: base(container)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The number of runs since the sequence was assembled.
		/// </summary>
		public int RunCount
		{
			get { return m_runCount; }
		}

		/// <summary>
		/// The number of items of the current (or last) run that completed with the outcome Pass.
		/// </summary>
		public int PassingItems
		{
			get { return m_passingItems; }
		}

		/// <summary>
		/// The number of items of the current (or last) run that completed with the outcome Fail.
		/// </summary>
		public int FailingItems
		{
			get { return m_failingItems; }
		}

		/// <summary>
		/// The number of items of the current (or last) run that completed.
		/// </summary>
		public int CompletedItems
		{
			get { return m_completedItems; }
		}

		/// <summary>
		/// The locator of the last item of the run that failed; empty when none failed.
		/// </summary>
		public string LastFailingLocator
		{
			get { return m_lastFailingLocator; }
		}

		/// <summary>
		/// The locator of the first item of the run that ended in an error; empty when none did.
		/// </summary>
		public string FirstErrorLocator
		{
			get { return m_firstErrorLocator; }
		}

		/// <summary>
		/// The item last started (or paused before) in the run; null before the first one.
		/// </summary>
		public SequenceItem CurrentSequenceItem
		{
			get { return m_currentSequenceItem; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Requests a pause of the sequence and of the flow control that runs (the main one, or
		/// the initializer while assembling), which passes it on to the flow control running
		/// under it; the run pauses before its next item.
		/// </summary>
		public override void Pause()
		{
			base.Pause();

			FlowControl flowControl = m_activeFlowControl;
			if (flowControl != null && FlowControl.IsRunningState(flowControl.State))
			{
				try
				{
					flowControl.Pause();
				}
				catch (InvalidStateTransitionException)
				{
					// The flow control ended meanwhile.
				}
			}
		}

		/// <summary>
		/// Resumes the sequence. A flow control that runs and is Pausing (the pause was reached
		/// below it, or not reached yet) gets the step request and is resumed here; one that is
		/// Paused itself is resumed by the derived runtime.
		/// </summary>
		public override void Resume()
		{
			base.Resume();

			FlowControl flowControl = m_activeFlowControl;
			if (flowControl != null && flowControl.State == TmExecutableState.Pausing)
			{
				flowControl.StepRequested = StepRequested;
				StepRequested = StepKind.None;
				flowControl.Resume();
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Makes the final connections: listens to the main flow control.
		/// </summary>
		protected override void UserAssemble()
		{
			HookMainFlowControl(m_mainFlowControl);
		}

		/// <summary>
		/// Runs the main flow control, handing it the step request; the sequence takes its
		/// outcome. The statistics start again with each run.
		/// </summary>
		protected override void UserRun()
		{
			m_runCount++;
			ResetItemStatistics();

			FlowControl main = m_mainFlowControl;
			if (main == null)
				return;

			main.StepRequested = StepRequested;
			StepRequested = StepKind.None;
			try
			{
				main.Run();
			}
			finally
			{
				// A step left over at the end of the run is dropped; it would pause the next run.
				main.StepRequested = StepKind.None;
			}

			Outcome = main.Outcome;
		}

		/// <summary>
		/// When going back to the unassembled state, stops listening to the main flow control and
		/// starts the statistics again.
		/// </summary>
		protected override void UserClear(bool toUnassembled)
		{
			m_activeFlowControl = null;

			if (toUnassembled)
			{
				HookMainFlowControl(null);
				m_mainFlowControl = null;
				m_runCount = 0;
				ResetItemStatistics();
			}

			base.UserClear(toUnassembled);
		}

		/// <summary>
		/// Listens to the state of a flow control: raises the change as the change of a child,
		/// follows the flow control that runs, and moves the sequence to Pausing when that flow
		/// control pauses (during the run, or during the assembly for the initializer).
		/// </summary>
		/// <param name="sender">The flow control.</param>
		/// <param name="e">Its change of state.</param>
		protected void TmExecutableStateChanged(object sender, TmExecutableStateChangeEventArgs e)
		{
			OnChildStateChanged(new TmExecutableChildStateChangeEventArgs(sender as ITmExecutable, e.PreviousState, e.State));

			FlowControl flowControl = sender as FlowControl;
			switch (e.State)
			{
				case TmExecutableState.Starting:
				case TmExecutableState.Running:
					m_activeFlowControl = flowControl;
					break;

				case TmExecutableState.Pausing:
				case TmExecutableState.Paused:
					m_activeFlowControl = flowControl;
					if (FlowControl.IsRunningState(State))
					{
						try
						{
							Pause();
						}
						catch (InvalidStateTransitionException)
						{
							// A stop or abort came first.
						}
					}
					break;

				case TmExecutableState.Completed:
				case TmExecutableState.Stopped:
				case TmExecutableState.Terminated:
					if (m_activeFlowControl == flowControl)
						m_activeFlowControl = null;
					break;
			}
		}

		/// <summary>
		/// Listens to the children of a flow control: counts the items that end and follows the
		/// item that runs, then raises the change again as the change of a child of the sequence.
		/// </summary>
		/// <param name="sender">The flow control (or the object it passes on as the sender).</param>
		/// <param name="e">The change of state of the child.</param>
		protected void TmExecutableChildEventListener(object sender, TmExecutableChildStateChangeEventArgs e)
		{
			SequenceItem item = e.ChildObject as SequenceItem;
			if (item != null)
			{
				switch (e.State)
				{
					case TmExecutableState.Running:
					case TmExecutableState.Paused:
						m_currentSequenceItem = item;
						break;

					case TmExecutableState.Completed:
						m_completedItems++;
						if (item.ItemOutcome == Outcome.Pass)
						{
							m_passingItems++;
						}
						else if (item.ItemOutcome == Outcome.Fail)
						{
							m_failingItems++;
							m_lastFailingLocator = item.Locator;
						}
						break;

					case TmExecutableState.Terminated:
						if (item.ItemOutcome == Outcome.Error && m_firstErrorLocator.Length == 0)
							m_firstErrorLocator = item.Locator;
						break;
				}
			}

			OnChildStateChanged(e);
		}

		/// <summary>
		/// Stops listening to the main flow control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				HookMainFlowControl(null);

			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		private void HookMainFlowControl(FlowControl main)
		{
			if (m_hookedMainFlowControl == main)
				return;

			if (m_hookedMainFlowControl != null)
			{
				m_hookedMainFlowControl.StateChanged -= new TmExecutableStateChangeEventHandler(TmExecutableStateChanged);
				m_hookedMainFlowControl.ChildStateChanged -= new TmExecutableChildStateChangeEventHandler(TmExecutableChildEventListener);
			}

			m_hookedMainFlowControl = main;

			if (main != null)
			{
				main.StateChanged += new TmExecutableStateChangeEventHandler(TmExecutableStateChanged);
				main.ChildStateChanged += new TmExecutableChildStateChangeEventHandler(TmExecutableChildEventListener);
			}
		}

		private void ResetItemStatistics()
		{
			m_passingItems = 0;
			m_failingItems = 0;
			m_completedItems = 0;
			m_lastFailingLocator = String.Empty;
			m_firstErrorLocator = String.Empty;
			m_currentSequenceItem = null;
		}

		#endregion
	}
}
