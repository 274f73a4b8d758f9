using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// Base of the flow controls: an executable that holds named lists of sequence items and runs
	/// them. The base runs every enabled item of every list in order; the derived flow controls
	/// choose which lists run and how often.
	/// </summary>
	/// <remarks>
	/// <para>A derived flow control names its lists in a public static string[] property
	/// <c>FlowControlItemListNames</c>; the designer reads it by reflection to build the item
	/// lists of a new definition. Its public instance properties become the overrides that a
	/// calling item sets before each run.</para>
	/// <para>Before each item the flow control honours the pending requests
	/// (<see cref="TmExecutable.CheckRequests"/>), and pauses when the item has a breakpoint or a
	/// step asks for it. While it waits the item shows Paused. When a child executable (the flow
	/// control run by the current item, or a nested sequence) pauses, this flow control moves to
	/// Pausing as well, so the pause shows up to the root; <see cref="Resume"/> then hands the step
	/// request down to that child and resumes it.</para>
	/// <para>The changes of state of the items and of the child executables are raised again as
	/// <see cref="TmExecutable.ChildStateChanged"/>.</para>
	/// </remarks>
	public class FlowControl : SequenceExecutable, ISequenceControl
	{
		#region Fields

		private Sequence m_root;
		private string m_runPolicy = String.Empty;
		/// <summary>
		/// List name to <see cref="SequenceItemCollection"/>, in the order the lists were added.
		/// </summary>
		private OrderedDictionary m_sequences = new OrderedDictionary();
		/// <summary>
		/// The item being run; null between items.
		/// </summary>
		private volatile SequenceItem m_currentItem;
		/// <summary>
		/// The item the run is about to start (while the requests are checked before it).
		/// </summary>
		private volatile SequenceItem m_nextItem;
		/// <summary>
		/// The child executable that is running under this one (the run object of the current
		/// item, or a nested sequence); Pause and Resume are passed on to it.
		/// </summary>
		private volatile TmExecutable m_activeChild;

		#endregion

		#region Construction

		/// <summary>
		/// Creates a flow control without items.
		/// </summary>
		public FlowControl()
		{
		}

		/// <summary>
		/// Creates a flow control without items and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the flow control joins.</param>
		public FlowControl(IContainer container)
			: base(container)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The sequence that this flow control belongs to.
		/// </summary>
		[Browsable(false)]
		public Sequence Root
		{
			get { return m_root; }
			set { m_root = value; }
		}

		/// <summary>
		/// The policy the flow control runs under; empty for the current one.
		/// </summary>
		[Browsable(false)]
		public string RunPolicy
		{
			get { return m_runPolicy; }
			set { m_runPolicy = value; }
		}

		/// <summary>
		/// The item lists by name; each value is a <see cref="SequenceItemCollection"/>. A list
		/// without items is absent.
		/// </summary>
		[Browsable(false)]
		public IDictionary Sequences
		{
			get { return m_sequences; }
		}

		/// <summary>
		/// The names of the item lists of a flow control that holds no lists of its own (an
		/// external sequence runs the items of its file): none.
		/// </summary>
		public static string[] FlowControlItemListNames
		{
			get { return new string[0]; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Builds the summary shown for an item that calls a flow control: its name, followed by
		/// the overrides and their values in parentheses.
		/// </summary>
		/// <param name="flowName">The name of the flow control called.</param>
		/// <param name="properties">The overrides of the call; may be null.</param>
		/// <returns>The summary text.</returns>
		public static string CallSummary(string flowName, PropertyDescriptorCollection properties)
		{
			StringBuilder summary = new StringBuilder(flowName);
			if (properties != null && properties.Count > 0)
			{
				summary.Append(" (");
				for (int i = 0; i < properties.Count; i++)
				{
					if (i > 0)
						summary.Append(", ");
					summary.Append(properties[i].Name);
					summary.Append(" = ");
					summary.Append(Convert.ToString(properties[i].GetValue(null)));
				}
				summary.Append(")");
			}
			return summary.ToString();
		}

		/// <summary>
		/// Adds an item at the end of an item list, creating the list when needed; the item's
		/// changes of state are raised again by this flow control.
		/// </summary>
		/// <param name="list">The name of the item list.</param>
		/// <param name="item">The item to add.</param>
		public void AddSequenceItem(string list, SequenceItem item)
		{
			SequenceItemCollection items = m_sequences[list] as SequenceItemCollection;
			if (items == null)
			{
				items = new SequenceItemCollection();
				m_sequences.Add(list, items);
			}
			items.Add(item);
			item.ChildStateChanged += new TmExecutableChildStateChangeEventHandler(SequenceItemEventListener);
		}

		/// <summary>
		/// Requests a pause (see <see cref="TmExecutable.Pause"/>) and passes it on to the child
		/// executable that is running, so the pause is reached at the next item wherever the run
		/// is.
		/// </summary>
		public override void Pause()
		{
			base.Pause();

			TmExecutable child = m_activeChild;
			if (child != null && IsRunningState(child.State))
			{
				try
				{
					child.Pause();
				}
				catch (InvalidStateTransitionException)
				{
					// The child ended meanwhile.
				}
			}
		}

		/// <summary>
		/// Resumes. When a child executable is paused (the pause was reached below this flow
		/// control), the pending step request is handed to it and it is resumed; otherwise this
		/// flow control keeps the step request for its next item.
		/// </summary>
		public override void Resume()
		{
			TmExecutableState state = State;
			TmExecutable child = m_activeChild;
			bool childPaused = child != null && (child.State == TmExecutableState.Pausing || child.State == TmExecutableState.Paused);

			if (state == TmExecutableState.Pausing || state == TmExecutableState.Paused)
				base.Resume();

			// A flow control that was Paused itself waited before its own next item, so the step
			// is its own.
			if (childPaused && state != TmExecutableState.Paused)
			{
				SequenceExecutable sequenceChild = child as SequenceExecutable;
				if (sequenceChild != null)
				{
					sequenceChild.StepRequested = StepRequested;
					StepRequested = StepKind.None;
				}
				child.Resume();
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Runs every item list in the order the lists were added.
		/// </summary>
		protected override void UserRun()
		{
			string[] names = new string[m_sequences.Count];
			m_sequences.Keys.CopyTo(names, 0);

			foreach (string name in names)
				RunItems(name, false);
		}

		/// <summary>
		/// Runs the enabled items of an item list in order, honouring the requests, breakpoints
		/// and steps before each; the outcome of the flow control takes the worst outcome of the
		/// items run.
		/// </summary>
		/// <param name="listName">The name of the item list; a list that is absent runs nothing.</param>
		/// <param name="stopOnFailure">True to stop at the first item whose outcome is Fail or
		/// Error.</param>
		/// <returns>False when the run of the list stopped at a failing item, else true.</returns>
		protected bool RunItems(string listName, bool stopOnFailure)
		{
			SequenceItemCollection items = m_sequences[listName] as SequenceItemCollection;
			if (items == null)
				return true;

			for (int i = 0; i < items.Count; i++)
			{
				SequenceItem item = items[i];
				if (!item.Enabled)
					continue;

				WaitBeforeItem(item);
				RunItem(item);

				Outcome outcome = ItemOutcomeOf(item);
				Outcome = WorseOutcome(Outcome, outcome);

				if (stopOnFailure && (outcome == Outcome.Fail || outcome == Outcome.Error))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Clears the items too when going back to the unassembled state, so they are assembled
		/// again before they run.
		/// </summary>
		protected override void UserClear(bool toUnassembled)
		{
			m_currentItem = null;
			m_nextItem = null;
			m_activeChild = null;

			if (toUnassembled)
			{
				foreach (SequenceItemCollection items in m_sequences.Values)
				{
					for (int i = 0; i < items.Count; i++)
						items[i].Clear();
				}
			}

			base.UserClear(toUnassembled);
		}

		/// <summary>
		/// Raises the change of state; when the flow control has just paused before an item, the
		/// item then shows Paused.
		/// </summary>
		protected override void OnStateChanged(TmExecutableStateChangeEventArgs e)
		{
			base.OnStateChanged(e);

			SequenceItem nextItem = m_nextItem;
			if (e.State == TmExecutableState.Paused && nextItem != null)
				nextItem.SetState(TmExecutableState.Paused);
		}

		/// <summary>
		/// Listens to the items: raises their changes (and those they pass on) again as changes of
		/// a child of this flow control. A change of the current item's run object is followed
		/// to know the running child; when it pauses, this flow control moves to Pausing.
		/// </summary>
		/// <param name="sender">The item, or the object it passes on as the sender.</param>
		/// <param name="e">The change of state of the child.</param>
		protected void SequenceItemEventListener(object sender, TmExecutableChildStateChangeEventArgs e)
		{
			OnChildStateChanged(e);

			SequenceItem item = m_currentItem;
			if (item != null && e.ChildObject != null && e.ChildObject == item.RunObject)
				FollowChild(e.ChildObject as TmExecutable, e.State);
		}

		/// <summary>
		/// Listens to a child executable (a nested sequence or flow control): raises its change as
		/// the change of a child of this flow control, follows it as the running child, and moves
		/// this flow control to Pausing when it pauses.
		/// </summary>
		/// <param name="sender">The child executable.</param>
		/// <param name="e">Its change of state.</param>
		protected void ChildFlowControlEventListener(object sender, TmExecutableStateChangeEventArgs e)
		{
			OnChildStateChanged(new TmExecutableChildStateChangeEventArgs(sender as ITmExecutable, e.PreviousState, e.State));

			FollowChild(sender as TmExecutable, e.State);
		}

		/// <summary>
		/// Stops listening to the items.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (SequenceItemCollection items in m_sequences.Values)
				{
					for (int i = 0; i < items.Count; i++)
						items[i].ChildStateChanged -= new TmExecutableChildStateChangeEventHandler(SequenceItemEventListener);
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Honours the requests before an item: pauses there when the item has a breakpoint or a
		/// step is pending, then <see cref="TmExecutable.CheckRequests"/>.
		/// </summary>
		private void WaitBeforeItem(SequenceItem item)
		{
			bool stepping = (StepRequested == StepKind.StepOver);

			m_nextItem = item;
			try
			{
				if (item.BreakEnabled || stepping)
				{
					StepRequested = StepKind.None;
					try
					{
						Pause();
					}
					catch (InvalidStateTransitionException)
					{
						// A stop or abort came first; CheckRequests ends the run.
					}
				}

				CheckRequests();
			}
			catch (StoppedException)
			{
				if (item.State == TmExecutableState.Paused)
					item.SetState(TmExecutableState.Stopped);
				throw;
			}
			catch (AbortedException)
			{
				if (item.State == TmExecutableState.Paused)
					item.SetState(TmExecutableState.Terminated);
				throw;
			}
			finally
			{
				m_nextItem = null;
			}
		}

		/// <summary>
		/// Runs one item; a step requested here stays with this flow control. A step request the
		/// item (or the flow control it ran) did not use comes back as a step to pause before the
		/// next item here.
		/// </summary>
		private void RunItem(SequenceItem item)
		{
			item.StepRequested = StepKind.None;

			m_currentItem = item;
			try
			{
				item.Run();
			}
			finally
			{
				m_currentItem = null;
				m_activeChild = null;
			}

			StepKind left = item.StepRequested;
			item.StepRequested = StepKind.None;

			SequenceExecutable nested = item.RunObject as SequenceExecutable;
			if (nested != null && nested.StepRequested != StepKind.None)
			{
				left = nested.StepRequested;
				nested.StepRequested = StepKind.None;
			}

			if (left != StepKind.None)
				StepRequested = StepKind.StepOver;
		}

		/// <summary>
		/// Follows the state of the running child and moves to Pausing when it pauses.
		/// </summary>
		private void FollowChild(TmExecutable child, TmExecutableState state)
		{
			if (child == null)
				return;

			switch (state)
			{
				case TmExecutableState.Initializing:
				case TmExecutableState.Starting:
				case TmExecutableState.Running:
					m_activeChild = child;
					break;

				case TmExecutableState.Pausing:
				case TmExecutableState.Paused:
					m_activeChild = child;
					if (IsRunningState(State))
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
				case TmExecutableState.Idle:
					if (m_activeChild == child)
						m_activeChild = null;
					break;
			}
		}

		/// <summary>
		/// True for the states from which a pause can be asked for (assembling, starting,
		/// running).
		/// </summary>
		internal static bool IsRunningState(TmExecutableState state)
		{
			return state == TmExecutableState.Running || state == TmExecutableState.Starting || state == TmExecutableState.Initializing;
		}

		/// <summary>
		/// The outcome of an item: its own verdict, or else that of the executable it ran.
		/// </summary>
		private static Outcome ItemOutcomeOf(SequenceItem item)
		{
			Outcome outcome = item.ItemOutcome;
			if (outcome == Outcome.Unspecified)
			{
				TmExecutable executable = item.RunObject as TmExecutable;
				if (executable != null)
					outcome = executable.Outcome;
			}
			return outcome;
		}

		/// <summary>
		/// The worse of two outcomes: Error over Fail over Pass over Unspecified. Terminated is
		/// left to the end of the run and does not count here.
		/// </summary>
		private static Outcome WorseOutcome(Outcome first, Outcome second)
		{
			return (OutcomeRank(second) > OutcomeRank(first)) ? second : first;
		}

		private static int OutcomeRank(Outcome outcome)
		{
			switch (outcome)
			{
				case Outcome.Pass:
					return 1;
				case Outcome.Fail:
					return 2;
				case Outcome.Error:
					return 3;
				default:
					return 0;
			}
		}

		#endregion
	}
}
