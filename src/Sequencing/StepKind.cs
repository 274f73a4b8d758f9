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
		/// Runs into the next item: an item that holds items of its own (a group, loop, branch or
		/// routine call) pauses before its first item; any other item runs and the run pauses
		/// before the item after it.
		/// </summary>
		StepIn,

		/// <summary>
		/// Runs the next item as a whole and pauses before the item after it.
		/// </summary>
		StepOver,

		/// <summary>
		/// Runs the rest of the current flow control and pauses before the next item of the flow
		/// control that called it.
		/// </summary>
		StepOut
	}
}
