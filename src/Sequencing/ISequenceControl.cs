using System;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// The interface through which sequence items call flow controls (groups, loops, branches and
	/// routines). An item whose method call names this interface runs its host flow control
	/// through <see cref="ITmExecutable.Run"/>.
	/// </summary>
	public interface ISequenceControl : ITmExecutable
	{
	}
}
