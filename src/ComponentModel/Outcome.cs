using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The outcome of a run or of a check.
	/// </summary>
	public enum Outcome
	{
		Unspecified,
		Pass,
		Fail,
		Error,
		Terminated
	}
}
