using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Handles the change of state of a <see cref="TmExecutable"/>.
	/// </summary>
	public delegate void TmExecutableStateChangeEventHandler(object sender, TmExecutableStateChangeEventArgs e);
}
