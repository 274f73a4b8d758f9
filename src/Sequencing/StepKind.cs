using System;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// The step that the user asked for while a sequence is paused (or before it starts).
	/// </summary>
	public enum StepKind
	{
		/// <summary>
		/// No step: the run goes on until the next breakpoint.
		/// </summary>
		None,

		/// <summary>
		/// Runs the next item as a whole and pauses before the item after it.
		/// </summary>
		StepOver
	}
}
