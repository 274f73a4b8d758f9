using System;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// Controls a running sequence from another thread (or application domain): pause, resume,
	/// step, stop and abort. Passed with a runtime thread exception so that its receiver can end
	/// the run.
	/// </summary>
	public class SequenceController : MarshalByRefObject
	{
		private SequenceExecutable m_executable;

		/// <summary>
		/// Creates the controller of a sequence.
		/// </summary>
		/// <param name="executable">The sequence (or flow control) controlled.</param>
		public SequenceController(SequenceExecutable executable)
		{
			m_executable = executable;
		}

		/// <summary>
		/// The sequence controlled.
		/// </summary>
		public SequenceExecutable Executable
		{
			get { return m_executable; }
		}

		/// <summary>
		/// The state of the sequence controlled.
		/// </summary>
		public TmExecutableState State
		{
			get { return m_executable.State; }
		}

		/// <summary>
		/// Requests a pause of the run before its next item.
		/// </summary>
		public void Pause()
		{
			m_executable.Pause();
		}

		/// <summary>
		/// Resumes a paused run until the next breakpoint.
		/// </summary>
		public void Resume()
		{
			m_executable.StepRequested = StepKind.None;
			m_executable.Resume();
		}

		/// <summary>
		/// Resumes a paused run for one step.
		/// </summary>
		/// <param name="step">The step to make.</param>
		public void Step(StepKind step)
		{
			m_executable.StepRequested = step;
			m_executable.Resume();
		}

		/// <summary>
		/// Requests a stop; the run ends Stopped before its next item.
		/// </summary>
		public void Stop()
		{
			m_executable.Stop();
		}

		/// <summary>
		/// Requests an abort; the run ends Terminated.
		/// </summary>
		public void Abort()
		{
			m_executable.Abort();
		}
	}
}
