using System;

namespace Agilent.TMFramework.ComponentModel.LimitCheckers
{
	/// <summary>
	/// How a <see cref="TwoSidedLimitChecker"/> judges a value V against a lower limit L and an
	/// upper limit U. "Inclusive" and "Exclusive" tell whether a limit itself lies in the range;
	/// an "Outside" comparison passes exactly where the "Inside" one of the same bounds fails.
	/// </summary>
	/// <remarks>
	/// Each comparison has two names: the one telling the range, and the one the limit-check
	/// editor uses, which tells whether the value is checked and saved or only saved.
	/// </remarks>
	public enum TwoSidedComparisonType
	{
		/// <summary>The value is published without a check.</summary>
		Publish = 0,
		/// <summary>Same as <see cref="Publish"/>.</summary>
		Save_Only = Publish,

		/// <summary>Passes when L &lt;= V &lt;= U.</summary>
		InsideInclusive = 1,
		/// <summary>Same as <see cref="InsideInclusive"/>.</summary>
		Check_And_Save = InsideInclusive,

		/// <summary>Passes when L &lt; V &lt; U.</summary>
		InsideExclusive = 2,
		/// <summary>Same as <see cref="InsideExclusive"/>.</summary>
		Check_And_Save_Exc = InsideExclusive,

		/// <summary>Passes when L &lt;= V &lt; U.</summary>
		LowerInclusive = 3,
		/// <summary>Same as <see cref="LowerInclusive"/>.</summary>
		Check_And_Save_Inc_LowExc_Hi = LowerInclusive,

		/// <summary>Passes when L &lt; V &lt;= U.</summary>
		UpperInclusive = 4,
		/// <summary>Same as <see cref="UpperInclusive"/>.</summary>
		Check_And_Save_Exc_LowInc_Hi = UpperInclusive,

		/// <summary>Passes when V &lt; L or V &gt; U: outside <see cref="InsideInclusive"/>.</summary>
		OutsideInclusive = 5,
		/// <summary>Same as <see cref="OutsideInclusive"/>.</summary>
		Check_And_Save_NotInc = OutsideInclusive,

		/// <summary>Passes when V &lt;= L or V &gt;= U: outside <see cref="InsideExclusive"/>.</summary>
		OutsideExclusive = 6,

		/// <summary>Passes when V &lt; L or V &gt;= U: outside <see cref="LowerInclusive"/>.</summary>
		OutsideLowerInclusive = 7,
		/// <summary>Same as <see cref="OutsideLowerInclusive"/>.</summary>
		Check_And_Save_NotInc_LowInc_Hi = OutsideLowerInclusive,

		/// <summary>Passes when V &lt;= L or V &gt; U: outside <see cref="UpperInclusive"/>.</summary>
		OutsideUpperInclusive = 8,
		/// <summary>Same as <see cref="OutsideUpperInclusive"/>.</summary>
		Check_And_Save_NotInc_LowExc_Hi = OutsideUpperInclusive
	}
}
