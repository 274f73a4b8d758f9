/*
 * Runs the assignment sequence with a limit check through the host, which runs it off the test
 * thread, and checks what the run raises: its states in order, the child item states keyed by
 * locator, the outcome, the statistics and exceptions of the runtime thread. Breakpoints are set
 * with BreakEnabled, then step, resume, stop, abort, clear and refresh are driven and each end
 * state is checked. The test thread polls while pumping messages, and the lists filled by event
 * handlers are locked on both sides because the handlers may run on the runtime thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMFramework.ResultsManagement;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;
using Xunit;

namespace Sequencing.Tests
{
	/// <summary>
	/// Running a sequence through SequenceHost as a host program does: run, breakpoints and step,
	/// stop and abort through StopRuntimeDialog, results listeners.
	/// </summary>
	[Collection("Results")]
	public class RunTests
	{
		/// <summary>The assignment host with a limit check "Check1" of X (40..50) after Assign1.</summary>
		private static SequenceHost CreateHostWithCheck()
		{
			// The base sequence: public X = 1, then Assign1 computing X = X + 41, so X is 42 when
			// the check runs.
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			SequenceDefinition definition = host.Definition;
			SequenceItemDefinition item = definition.Builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(LimitCheckItemDefinition), "Check1", string.Empty, null,
				definition.Builder.SequenceItem.BuildDefaultOverrides(typeof(TwoSidedLimitChecker).FullName));
			((NamedValue)item.Properties.Find("MeasuredValue")).Text = "@X";
			((NamedValue)item.Properties.Find("CompareTypeId")).Text = typeof(double).FullName;
			foreach (string limit in new string[] { "LowerLimit", "UpperLimit" })
			{
				NamedValue value = (NamedValue)item.Properties.Find(limit);
				value.TypeId = typeof(double).FullName;
				// The limits are doubles, matching the CompareTypeId set above.
				value.SetValue(limit == "LowerLimit" ? 40.0 : 50.0);
			}
			definition.Builder.SequenceItem.AddSequenceItem("Main", "Items", item);
			return host;
		}

		private static SequenceItemDefinition Item(SequenceHost host, string name)
		{
			return host.Definition.Builder.SequenceItem.Find("Main", "Items", name);
		}

		/// <summary>Waits (pumping messages) until the condition holds; false after 10 s.</summary>
		private static bool WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			// The condition is checked first, so no time passes when it already holds; otherwise
			// messages are pumped every 10 ms.
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return true;
		}

		private static bool Ended(SequenceHost host)
		{
			// NotExecuting is excluded, so a host that has not started yet does not count as
			// ended.
			return !host.IsSequenceRuntimeRunning() && host.SequenceRuntimeState != TmExecutableState.NotExecuting;
		}

		/// <summary>Keeps the child state changes as "locator state".</summary>
		private static List<string> LogChildren(SequenceHost host)
		{
			List<string> log = new List<string>();
			// Entries read, for example, "/Test/Main/Assign1 Completed".
			host.SequenceRuntimeChildStateChanged += delegate(object sender, TmExecutableChildStateChangeEventArgs e)
			{
				lock (log)
					log.Add(((ITmComponent)e.ChildObject).Locator + " " + e.State);
			};
			return log;
		}

		private static bool Logged(List<string> log, string entry)
		{
			lock (log)
				return log.Contains(entry);
		}

		[Fact]
		public void RunRaisesStatesAndLeavesOutcomeAndStatisticsAndReportsAnExceptionOfTheRuntimeThread()
		{
			SequenceHost host = CreateHostWithCheck();
			List<TmExecutableState> states = new List<TmExecutableState>();
			host.SequenceRuntimeStateChanged += delegate(object sender, TmExecutableStateChangeEventArgs e)
			{
				lock (states)
					states.Add(e.State);
			};
			List<string> children = LogChildren(host);
			Exception reported = null;
			host.RuntimeThreadExceptionDetected += delegate(object sender, RuntimeThreadExceptionEventArgs e) { reported = e.Exception; };
			// The undo history is invalidated first, so the CanUndo check after the run concerns
			// the run alone.
			host.Definition.UndoActionManager.Invalidate();

			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { lock (states) return states.Contains(TmExecutableState.Completed); }));
			Assert.Equal(TmExecutableState.Completed, host.SequenceRuntimeState);
			Assert.Equal(Outcome.Pass, host.SequenceRuntimeOutcome);
			// The exact order of states for a run with no breaks or errors.
			Assert.Equal(new TmExecutableState[] { TmExecutableState.Initializing, TmExecutableState.Initialized,
				TmExecutableState.Starting, TmExecutableState.Running, TmExecutableState.Completed }, states.ToArray());
			foreach (string entry in new string[] { "/Test/Initialize Completed", "/Test/Main/Assign1 Running",
				"/Test/Main/Assign1 Completed", "/Test/Main/Check1 Completed", "/Test/Main Completed" })
				Assert.True(Logged(children, entry), entry);
			SequenceApplication.AppRuntime statistics = host.Application.Runtime;
			Assert.Equal(1, statistics.RunCount);
			// Assign1 and Check1 both complete; only the check passes, and nothing fails.
			Assert.Equal(2, statistics.CompletedItems);
			Assert.Equal(1, statistics.PassingItems);
			Assert.Equal(0, statistics.FailingItems);
			Assert.Equal("/Test/Main/Check1", statistics.CurrentSequenceItemLocator);
			Assert.Null(reported);
			// The values the run writes back are runtime values: nothing for Undo.
			Assert.False(host.Definition.UndoActionManager.CanUndo);

			// After an edit the host runs a new runtime; the step now throws on the runtime thread.
			((NamedValue)Item(host, "Assign1").Properties.Find("Expression")).Text = "X / 0";
			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { return reported != null; }));
			Assert.IsType<DivideByZeroException>(reported);
			// The exception ends the run Terminated with outcome Error; the first error is at
			// Assign1, and the new run completed nothing.
			Assert.Equal(TmExecutableState.Terminated, host.SequenceRuntimeState);
			Assert.Equal(Outcome.Error, host.SequenceRuntimeOutcome);
			Assert.Equal("/Test/Main/Assign1", host.Application.Runtime.FirstErrorLocator);
			Assert.Equal(0, host.Application.Runtime.CompletedItems);
		}

		[Fact]
		public void BreakPausesTheRunAndStepAndResumeGoOn()
		{
			SequenceHost built = CreateHostWithCheck();
			Item(built, "Assign1").BreakEnabled = true;
			SequenceGuiHelper helper = new SequenceGuiHelper();
			SequenceHost host = helper.Host;
			// The definition is written with its break and loaded into the helper's host, so the
			// helper can report whether edits are allowed.
			Assert.True(host.LoadDefinition(SequenceDefinitionTests.WriteDefinition(built.Definition)));
			List<string> children = LogChildren(host);
			PropertyDefinition x = host.Definition.Builder.Property.Find("X");

			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { return Logged(children, "/Test/Main/Assign1 Paused"); }));
			Assert.Equal(TmExecutableState.Pausing, host.SequenceRuntimeState);
			Assert.False(helper.IsRuntimeStateOkForEdits);
			// Paused before Assign1 runs, so X is still its initial 1.
			Assert.Equal(1, x.CurrentValue.GetValue());

			// Step over runs Assign1 (X becomes 42) and pauses again before Check1.
			host.StepSequenceRuntime(StepKind.StepOver, null);
			Assert.True(WaitFor(delegate { return Logged(children, "/Test/Main/Check1 Paused"); }));
			Assert.True(Logged(children, "/Test/Main/Assign1 Completed"));
			Assert.Equal(42, x.CurrentValue.GetValue());

			host.ResumeSequenceRuntime();
			Assert.True(WaitFor(delegate { return Ended(host); }));
			Assert.Equal(TmExecutableState.Completed, host.SequenceRuntimeState);
			Assert.Equal(Outcome.Pass, host.SequenceRuntimeOutcome);
		}

		[Fact]
		public void StopThroughTheDialogEndsStoppedAndClearMakesItReadyToRunAgain()
		{
			SequenceHost host = CreateHostWithCheck();
			// The run pauses before Check1, after Assign1 has completed.
			Item(host, "Check1").BreakEnabled = true;
			List<string> children = LogChildren(host);

			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { return host.SequenceRuntimeState == TmExecutableState.Pausing; }));
			// Stopping a paused run returns true and leaves it Stopped at once, with the paused
			// check reported stopped.
			Assert.True(host.StopSequenceRuntime(null, false));
			Assert.Equal(TmExecutableState.Stopped, host.SequenceRuntimeState);
			Assert.True(Logged(children, "/Test/Main/Check1 Stopped"));

			// Clear returns the host to NotExecuting; the run that follows pauses at the same
			// break.
			host.ClearSequenceRuntime();
			Assert.Equal(TmExecutableState.NotExecuting, host.SequenceRuntimeState);
			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { return host.SequenceRuntimeState == TmExecutableState.Pausing; }));
			host.ResumeSequenceRuntime();
			Assert.True(WaitFor(delegate { return Ended(host); }));
			Assert.Equal(TmExecutableState.Completed, host.SequenceRuntimeState);
		}

		[Fact]
		public void AbortThroughTheDialogEndsTerminatedAndRefreshMakesItReadyToRunAgain()
		{
			SequenceHost host = CreateHostWithCheck();
			// The check runs on until the abort is asked for: a step that does not heed a stop. It waits
			// on the runtime thread, so it pumps no messages.
			bool hold = true;
			host.SequenceRuntimeChildStateChanged += delegate(object sender, TmExecutableChildStateChangeEventArgs e)
			{
				if (hold && ((ITmComponent)e.ChildObject).Locator == "/Test/Main/Check1" && e.State == TmExecutableState.Running)
					SpinWait.SpinUntil(delegate { return host.SequenceRuntimeState == TmExecutableState.Aborting; }, 10000);
			};
			// Watches open forms for StopRuntimeDialog and clicks its Abort button once it is
			// enabled.
			System.Windows.Forms.Timer clicker = new System.Windows.Forms.Timer();
			clicker.Interval = 50;
			clicker.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					Button abort = (form is StopRuntimeDialog) ? (Button)form.Controls["m_abortButton"] : null;
					if (abort != null && abort.Enabled)
					{
						clicker.Stop();
						abort.PerformClick();
					}
				}
			};

			host.RunSequenceRuntime(null);
			// One completed item means Assign1 is done and Check1 is being held.
			Assert.True(WaitFor(delegate { return host.SequenceRuntimeState == TmExecutableState.Running && host.Application.Runtime.CompletedItems == 1; }));
			clicker.Start();
			// The stop goes through StopRuntimeDialog; the timer started just before presses Abort
			// in it.
			Assert.True(host.StopSequenceRuntime(null, false));
			Assert.True(WaitFor(delegate { return Ended(host); }));
			Assert.Equal(TmExecutableState.Terminated, host.SequenceRuntimeState);
			Assert.Equal(Outcome.Terminated, host.SequenceRuntimeOutcome);

			// Released before the next run so that Check1 completes normally.
			hold = false;
			// Refresh leaves the host NotExecuting, ready to run again.
			host.RefreshSequenceRuntime();
			Assert.Equal(TmExecutableState.NotExecuting, host.SequenceRuntimeState);
			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { return Ended(host); }));
			Assert.Equal(TmExecutableState.Completed, host.SequenceRuntimeState);
		}

		[Fact]
		public void ListenerReceivesEachResultUntilRemovedOrCleared()
		{
			SequenceHost host = CreateHostWithCheck();
			CollectingListener listener = new CollectingListener("run test");
			host.AddResultsListener(listener);
			try
			{
				host.RunSequenceRuntime(null);
				Assert.True(WaitFor(delegate { return Ended(host); }));
				// The check publishes one result: its path, the value of X and Pass.
				Result result = Assert.Single(listener.Received);
				Assert.Equal("/Test/Main/Check1", result.Path);
				Assert.Equal(42, result.Value);
				Assert.Equal(ResultStatus.Pass, result.Status);

				host.RemoveResultsListener(listener);
				// After removal this run must deliver nothing to the listener.
				host.RunSequenceRuntime(null);
				// The count comes first: until the new run starts, the state is still the last run's end.
				Assert.True(WaitFor(delegate { return host.Application.Runtime.RunCount == 2 && Ended(host); }));
				host.AddResultsListener(listener);
				// Clearing removes the listener added again just before, so after three runs it
				// still holds only the first result.
				host.ClearResultsListeners();
				host.RunSequenceRuntime(null);
				Assert.True(WaitFor(delegate { return host.Application.Runtime.RunCount == 3 && Ended(host); }));
				Assert.Single(listener.Received);
			}
			finally
			{
				// Removed again in case an assert failed while it was still added.
				host.RemoveResultsListener(listener);
			}
		}

		[Fact]
		public void ResumeFromAStateThatCannotResumeThrowsAndRunWithoutADefinitionDoesNothing()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			string message = null;
			host.SequenceRuntimeStateChanged += delegate(object sender, TmExecutableStateChangeEventArgs e)
			{
				if (e.State == TmExecutableState.Running)
				{
					// Resuming a running sequence throws; the message is kept for the assert on
					// the test thread.
					ArgumentException exception = Assert.Throws<ArgumentException>(delegate { host.ResumeSequenceRuntime(); });
					message = exception.Message;
				}
			};
			host.RunSequenceRuntime(null);
			Assert.True(WaitFor(delegate { return Ended(host); }));
			Assert.Contains("cannot be resumed from the 'Running' state", message);
			Assert.Equal(TmExecutableState.Completed, host.SequenceRuntimeState);

			SequenceHost empty = new SequenceHost();
			// A host without a definition does not start: it stays NotExecuting and is not
			// running.
			empty.RunSequenceRuntime(null);
			Assert.False(empty.IsSequenceRuntimeRunning());
			Assert.Equal(TmExecutableState.NotExecuting, empty.SequenceRuntimeState);
		}
	}
}
