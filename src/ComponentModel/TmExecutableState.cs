using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The states of a <see cref="TmExecutable"/> as it is assembled, set up, run and cleaned up.
	/// </summary>
	public enum TmExecutableState
	{
		None,
		NotExecuting,
		Initializing,
		Initialized,
		Starting,
		Running,
		Idle,
		Pausing,
		Paused,
		Stopping,
		Stopped,
		Aborting,
		Terminated,
		Completed,
		Simulation,
		SimulationPaused
	}
}
