using System;

namespace Agilent.TMFramework.ComponentModel.LimitCheckers
{
	/// <summary>
	/// Checks a value against one limit, as <see cref="ComparisonType"/> says, and publishes it
	/// with the outcome.
	/// </summary>
	/// <remarks>
	/// Equality comparisons suit any compare type, e.g. text or Boolean; the others need a
	/// compare type whose values have an order.
	/// </remarks>
	public class SingleSidedLimitChecker : LimitChecker
	{
		#region private fields

		private object m_limit;
		private SingleSidedComparisonType m_comparisonType = SingleSidedComparisonType.Check_And_Save_Eq;

		#endregion

		#region construction

		/// <summary>
		/// Construct a checker of real numbers that passes values equal to its limit.
		/// </summary>
		public SingleSidedLimitChecker()
		{
		}

		#endregion

		#region properties

		/// <summary>
		/// The limit.
		/// </summary>
		public object Limit
		{
			get { return m_limit; }
			set { m_limit = value; }
		}

		/// <summary>
		/// The value to check: a single value or an array of them.
		/// </summary>
		public override object MeasuredValue
		{
			get { return base.MeasuredValue; }
			set { base.MeasuredValue = value; }
		}

		/// <summary>
		/// The full name of <see cref="LimitChecker.CompareType"/>; empty when none is set.
		/// </summary>
		public string CompareTypeId
		{
			get { return (CompareType == null) ? string.Empty : CompareType.FullName; }
			set { CompareType = (value == null || value.Length == 0) ? null : Type.GetType(value, false); }
		}

		/// <summary>
		/// How the value is judged against the limit.
		/// </summary>
		public SingleSidedComparisonType ComparisonType
		{
			get { return m_comparisonType; }
			set { m_comparisonType = value; }
		}

		#endregion

		#region LimitChecker overrides

		/// <summary>
		/// Prepares the check: unless the value is only published, the limit set so far must
		/// convert to the compare type, which must have an order for the comparisons other than
		/// equality.
		/// </summary>
		public override void Assemble()
		{
			base.Assemble();
			if (m_comparisonType == SingleSidedComparisonType.Publish)
			{
				return;
			}

			if (m_comparisonType != SingleSidedComparisonType.EqualTo &&
				m_comparisonType != SingleSidedComparisonType.NotEqualTo)
			{
				CheckCompareTypeOrdered();
			}
			if (m_limit != null)
			{
				ToCompareType(m_limit);
			}
		}

		/// <summary>
		/// Judges the value against the limit; a value only published is not judged.
		/// </summary>
		protected override Outcome Evaluate(object measuredValue)
		{
			if (m_comparisonType == SingleSidedComparisonType.Publish)
			{
				return Outcome.Unspecified;
			}
			return EvaluateEach(measuredValue);
		}

		/// <summary>
		/// Whether one value passes, as <see cref="ComparisonType"/> says.
		/// </summary>
		/// <exception cref="InvalidOperationException">The comparison type is not one of the enum's values.</exception>
		protected override bool PassesCheck(object value)
		{
			switch (m_comparisonType)
			{
				case SingleSidedComparisonType.EqualTo:
					return AreEqual(value, m_limit);
				case SingleSidedComparisonType.NotEqualTo:
					return !AreEqual(value, m_limit);
				case SingleSidedComparisonType.GreaterThan:
					return Compare(value, m_limit) > 0;
				case SingleSidedComparisonType.GreaterThanOrEqualTo:
					return Compare(value, m_limit) >= 0;
				case SingleSidedComparisonType.LessThan:
					return Compare(value, m_limit) < 0;
				case SingleSidedComparisonType.LessThanOrEqualTo:
					return Compare(value, m_limit) <= 0;
				default:
					throw new InvalidOperationException(string.Format(
						"Unknown single-sided comparison {0}.", (int)m_comparisonType));
			}
		}

		#endregion
	}
}
