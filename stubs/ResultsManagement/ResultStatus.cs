// Stand-in for the results-management library: the verdict carried by a published result.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// The verdict of a published result.
	/// </summary>
	public enum ResultStatus
	{
		/// <summary>The value was published without being checked.</summary>
		None,

		/// <summary>The value passed its check.</summary>
		Pass,

		/// <summary>The value failed its check.</summary>
		Fail
	}
}
