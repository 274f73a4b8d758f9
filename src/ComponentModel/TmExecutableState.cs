using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The states of a <see cref="TmExecutable"/> as it is assembled, set up, run and cleaned up.
	/// </summary>
	public enum TmExecutableState
	{
		/// <summary>
		/// No state given.
		/// </summary>
		None,

		/// <summary>
		/// Not assembled; the state after construction and after Clear.
		/// </summary>
		NotExecuting,

		/// <summary>
		/// Being assembled.
		/// </summary>
		Initializing,

		/// <summary>
		/// Assembled (and set up) and ready to run.
		/// </summary>
		Initialized,

		/// <summary>
		/// Starting a run: publishing before it.
		/// </summary>
		Starting,

		/// <summary>
		/// Running.
		/// </summary>
		Running,

		/// <summary>
		/// Cleaned up after a run.
		/// </summary>
		Idle,

		/// <summary>
		/// A pause was requested; the run pauses at its next check of the requests.
		/// </summary>
		Pausing,

		/// <summary>
		/// Paused until resumed, stopped or aborted.
		/// </summary>
		Paused,

		/// <summary>
		/// A stop was requested; the run stops at its next check of the requests.
		/// </summary>
		Stopping,

		/// <summary>
		/// The run ended on a stop.
		/// </summary>
		Stopped,

		/// <summary>
		/// An abort was requested; the run ends at its next check of the requests.
		/// </summary>
		Aborting,

		/// <summary>
		/// The run ended on an abort or an error.
		/// </summary>
		Terminated,

		/// <summary>
		/// The run ended normally.
		/// </summary>
		Completed,

		/// <summary>
		/// Running as a simulation.
		/// </summary>
		Simulation,

		/// <summary>
		/// Paused while running as a simulation.
		/// </summary>
		SimulationPaused
	}
}
