using System;

namespace Agilent.TMFramework.ComponentModel.LimitCheckers
{
	/// <summary>
	/// Checks a value against a lower and an upper limit, as <see cref="ComparisonType"/> says,
	/// and publishes it with the outcome.
	/// </summary>
	/// <remarks>
	/// The properties declared by this class become the properties of a new limit-check step,
	/// with their initial values as defaults; the ones it shares with every checker are declared
	/// by <see cref="LimitChecker"/> and are not among them.
	/// </remarks>
	public class TwoSidedLimitChecker : LimitChecker
	{
		#region private fields

		private object m_lowerLimit;
		private object m_upperLimit;
		private TwoSidedComparisonType m_comparisonType = TwoSidedComparisonType.Check_And_Save;

		#endregion

		#region construction

		/// <summary>
		/// Construct a checker of real numbers that passes values between its limits, both
		/// limits included.
		/// </summary>
		public TwoSidedLimitChecker()
		{
		}

		#endregion

		#region properties

		/// <summary>
		/// The lower limit.
		/// </summary>
		public object LowerLimit
		{
			get { return m_lowerLimit; }
			set { m_lowerLimit = value; }
		}

		/// <summary>
		/// The upper limit.
		/// </summary>
		public object UpperLimit
		{
			get { return m_upperLimit; }
			set { m_upperLimit = value; }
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
		/// How the value is judged against the limits.
		/// </summary>
		public TwoSidedComparisonType ComparisonType
		{
			get { return m_comparisonType; }
			set { m_comparisonType = value; }
		}

		#endregion

		#region LimitChecker overrides

		/// <summary>
		/// Prepares the check: unless the value is only published, the compare type must have an
		/// order and the limits set so far must convert to it.
		/// </summary>
		public override void Assemble()
		{
			base.Assemble();
			if (m_comparisonType == TwoSidedComparisonType.Publish)
			{
				return;
			}

			CheckCompareTypeOrdered();
			if (m_lowerLimit != null)
			{
				ToCompareType(m_lowerLimit);
			}
			if (m_upperLimit != null)
			{
				ToCompareType(m_upperLimit);
			}
		}

		/// <summary>
		/// Judges the value against the limits; a value only published is not judged.
		/// </summary>
		protected override Outcome Evaluate(object measuredValue)
		{
			if (m_comparisonType == TwoSidedComparisonType.Publish)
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
			int toLower = Compare(value, m_lowerLimit);
			int toUpper = Compare(value, m_upperLimit);

			switch (m_comparisonType)
			{
				case TwoSidedComparisonType.InsideInclusive:
					return toLower >= 0 && toUpper <= 0;
				case TwoSidedComparisonType.InsideExclusive:
					return toLower > 0 && toUpper < 0;
				case TwoSidedComparisonType.LowerInclusive:
					return toLower >= 0 && toUpper < 0;
				case TwoSidedComparisonType.UpperInclusive:
					return toLower > 0 && toUpper <= 0;
				case TwoSidedComparisonType.OutsideInclusive:
					return !(toLower >= 0 && toUpper <= 0);
				case TwoSidedComparisonType.OutsideExclusive:
					return !(toLower > 0 && toUpper < 0);
				case TwoSidedComparisonType.OutsideLowerInclusive:
					return !(toLower >= 0 && toUpper < 0);
				case TwoSidedComparisonType.OutsideUpperInclusive:
					return !(toLower > 0 && toUpper <= 0);
				default:
					throw new InvalidOperationException(string.Format(
						"Unknown two-sided comparison {0}.", (int)m_comparisonType));
			}
		}

		#endregion
	}
}
