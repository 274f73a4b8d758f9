using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The outcome of a run or of a check.
	/// </summary>
	public enum Outcome
	{
		/// <summary>
		/// No outcome yet: not run or checked, or reset.
		/// </summary>
		Unspecified,

		/// <summary>
		/// The run or the check passed.
		/// </summary>
		Pass,

		/// <summary>
		/// The run or the check failed.
		/// </summary>
		Fail,

		/// <summary>
		/// An error ended the run or kept the check from judging.
		/// </summary>
		Error,

		/// <summary>
		/// The run was aborted.
		/// </summary>
		Terminated
	}
}
