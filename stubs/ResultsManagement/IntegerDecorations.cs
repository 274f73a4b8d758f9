// Stand-in for the results-management library: decorations of an integer value.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// Decorations of an integer value, which is shown as it is.
	/// </summary>
	[Serializable]
	public class IntegerDecorations : Decorations
	{
		/// <summary>
		/// Construct decorations for an integer value.
		/// </summary>
		public IntegerDecorations()
		{
		}
	}
}
