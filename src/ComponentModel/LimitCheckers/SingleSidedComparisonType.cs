using System;

namespace Agilent.TMFramework.ComponentModel.LimitCheckers
{
	/// <summary>
	/// How a <see cref="SingleSidedLimitChecker"/> judges a value V against its one limit L.
	/// </summary>
	/// <remarks>
	/// The comparisons the limit-check editor offers have a second name, which tells whether
	/// the value is checked and saved or only saved.
	/// </remarks>
	public enum SingleSidedComparisonType
	{
		/// <summary>The value is published without a check.</summary>
		Publish = 0,
		/// <summary>Same as <see cref="Publish"/>.</summary>
		Save_Only_Eq = Publish,

		/// <summary>Passes when V = L.</summary>
		EqualTo = 1,
		/// <summary>Same as <see cref="EqualTo"/>.</summary>
		Check_And_Save_Eq = EqualTo,

		/// <summary>Passes when V != L.</summary>
		NotEqualTo = 2,
		/// <summary>Same as <see cref="NotEqualTo"/>.</summary>
		Check_And_Save_NotEq = NotEqualTo,

		/// <summary>Passes when V &gt; L.</summary>
		GreaterThan = 3,

		/// <summary>Passes when V &gt;= L.</summary>
		GreaterThanOrEqualTo = 4,

		/// <summary>Passes when V &lt; L.</summary>
		LessThan = 5,

		/// <summary>Passes when V &lt;= L.</summary>
		LessThanOrEqualTo = 6
	}
}
