using System;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// Handles the change of state of a child of a <see cref="TmExecutable"/>.
	/// </summary>
	public delegate void TmExecutableChildStateChangeEventHandler(object sender, TmExecutableChildStateChangeEventArgs e);
}
