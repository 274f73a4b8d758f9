using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Something that the framework can run.
	/// </summary>
	public interface ITmExecutable
	{
		/// <summary>
		/// Runs the executable and returns when it is finished.
		/// </summary>
		void Run();
	}
}
