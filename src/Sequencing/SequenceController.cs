using System;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// The controller of a running sequence, passed with a runtime thread exception
	/// (<see cref="Design.RuntimeThreadExceptionEventArgs"/>).
	/// </summary>
	public class SequenceController : MarshalByRefObject
	{
	}
}
