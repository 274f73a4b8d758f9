/*
 * Checks the TmExecutable state machine: calls made in the wrong state throw, and a run paused on
 * its own worker thread either completes after Resume or ends Terminated after Abort.
 */
using System.Threading;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Xunit;

namespace Sequencing.Tests
{
	public class TmExecutableTests
	{
		/// <summary>A run that waits at a pause point, as a breakpoint does.</summary>
		private class PausingRun : TmExecutable
		{
			public readonly ManualResetEvent Paused = new ManualResetEvent(false);

			protected override void UserRun()
			{
				// The event is set only after Pause, so the test's Resume or Abort always follows
				// the pause request; CheckRequests is where the run acts on it.
				Pause();
				Paused.Set();
				CheckRequests();
			}
		}

		[Fact]
		public void IllegalTransitionsThrow()
		{
			TmExecutable executable = new TmExecutable();
			Assert.Throws<InvalidStateTransitionException>(() => executable.Resume());
			Assert.Throws<InvalidStateTransitionException>(() => executable.Stop());
			// Run executes on this thread, so the Pause afterwards hits a finished run.
			executable.Run();
			Assert.Throws<InvalidStateTransitionException>(() => executable.Pause());
		}

		[Fact]
		public void PausedRunResumesOrEndsTerminatedOnAbort()
		{
			PausingRun resumed = new PausingRun();
			Thread thread = new Thread(resumed.Run);
			thread.Start();
			// Five-second waits turn a hung run into a failed assertion.
			Assert.True(resumed.Paused.WaitOne(5000));
			resumed.Resume();
			Assert.True(thread.Join(5000));
			Assert.Equal(TmExecutableState.Completed, resumed.State);

			PausingRun aborted = new PausingRun();
			thread = new Thread(aborted.Run);
			thread.Start();
			Assert.True(aborted.Paused.WaitOne(5000));
			aborted.Abort();
			Assert.True(thread.Join(5000));
			Assert.Equal(TmExecutableState.Terminated, aborted.State);
			Assert.Equal(Outcome.Terminated, aborted.Outcome);
			Assert.Throws<AbortedException>(() => aborted.Abort());
		}
	}
}
