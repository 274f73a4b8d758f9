// Stand-in for the results-management library: decorations of a text value.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// Decorations of a text value, which is shown as it is.
	/// </summary>
	[Serializable]
	public class StringDecorations : Decorations
	{
		/// <summary>
		/// Construct decorations for a text value.
		/// </summary>
		public StringDecorations()
		{
		}
	}
}
