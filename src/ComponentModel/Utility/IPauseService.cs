using System;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// The pause service that a host offers to the code it runs. The host registers a
	/// <see cref="PauseProvider"/> under this type; nothing in the library asks it for more than
	/// its presence.
	/// </summary>
	public interface IPauseService
	{
	}
}
