using System;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// The host's <see cref="IPauseService"/>.
	/// </summary>
	public class PauseProvider : IPauseService
	{
		/// <summary>
		/// Construct the service.
		/// </summary>
		public PauseProvider()
		{
		}
	}
}
