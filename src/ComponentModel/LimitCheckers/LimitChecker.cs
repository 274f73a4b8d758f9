using System;
using System.Globalization;

using Agilent.TMFramework.ResultsManagement;

namespace Agilent.TMFramework.ComponentModel.LimitCheckers
{
	/// <summary>
	/// Checks a measured value and publishes it, with the outcome, under <see cref="Locator"/>
	/// to every listener in <see cref="Results.Listeners"/>.
	/// </summary>
	/// <remarks>
	/// This base checker has no limits: it publishes the value unchecked and leaves the outcome
	/// <see cref="ComponentModel.Outcome.Unspecified"/>. The derived checkers judge the value
	/// against their limits in <see cref="Evaluate"/>. Values and limits are compared as
	/// <see cref="CompareType"/>; an array value passes when every element passes.
	/// </remarks>
	public class LimitChecker
	{
		#region private fields

		private object m_measuredValue;
		private Type m_compareType = typeof(double);
		private string m_reportingName = string.Empty;
		private string m_locator = string.Empty;
		private Decorations m_decorations = new Decorations();
		private Outcome m_outcome = Outcome.Unspecified;

		#endregion

		#region construction

		/// <summary>
		/// Construct a checker that compares real numbers.
		/// </summary>
		public LimitChecker()
		{
		}

		#endregion

		#region properties

		/// <summary>
		/// The value to check: a single value or an array of them.
		/// </summary>
		public virtual object MeasuredValue
		{
			get { return m_measuredValue; }
			set { m_measuredValue = value; }
		}

		/// <summary>
		/// The type the value and the limits are converted to before they are compared, e.g.
		/// <see cref="Double"/> or <see cref="String"/>. For an array value it is the element type.
		/// </summary>
		public Type CompareType
		{
			get { return m_compareType; }
			set { m_compareType = value; }
		}

		/// <summary>
		/// The name the result is reported under.
		/// </summary>
		public string ReportingName
		{
			get { return m_reportingName; }
			set { m_reportingName = value; }
		}

		/// <summary>
		/// The results path the result is published under.
		/// </summary>
		public string Locator
		{
			get { return m_locator; }
			set { m_locator = value; }
		}

		/// <summary>
		/// How the published value is to be presented.
		/// </summary>
		public Decorations Decorations
		{
			get { return m_decorations; }
			set { m_decorations = value; }
		}

		/// <summary>
		/// The outcome of the last <see cref="Check"/>: <see cref="ComponentModel.Outcome.Pass"/>
		/// or <see cref="ComponentModel.Outcome.Fail"/>, or
		/// <see cref="ComponentModel.Outcome.Unspecified"/> when the value was only published
		/// or no check has run since <see cref="Assemble"/>.
		/// </summary>
		public Outcome Outcome
		{
			get { return m_outcome; }
		}

		#endregion

		#region public methods

		/// <summary>
		/// Prepares the checker once its settings are made (its caller has set
		/// <see cref="CompareType"/>): clears the outcome. Derived checkers also convert the
		/// limits set so far, so a limit that does not fit <see cref="CompareType"/> is reported
		/// here rather than in <see cref="Check"/>.
		/// </summary>
		public virtual void Assemble()
		{
			m_outcome = Outcome.Unspecified;
		}

		/// <summary>
		/// Judges <see cref="MeasuredValue"/>, sets <see cref="Outcome"/> and publishes the value
		/// with the outcome to every results listener.
		/// </summary>
		public void Check()
		{
			m_outcome = Outcome.Unspecified;
			object measuredValue = MeasuredValue;
			Outcome outcome = Evaluate(measuredValue);
			m_outcome = outcome;

			ResultStatus status = ResultStatus.None;
			if (outcome == Outcome.Pass)
			{
				status = ResultStatus.Pass;
			}
			else if (outcome == Outcome.Fail)
			{
				status = ResultStatus.Fail;
			}
			Results.Publish(new Result(m_locator, m_reportingName, measuredValue, status, m_decorations));
		}

		#endregion

		#region protected methods

		/// <summary>
		/// Judges a value. This base checker has no limits, so it gives
		/// <see cref="ComponentModel.Outcome.Unspecified"/>.
		/// </summary>
		/// <param name="measuredValue">The value, or an array of values.</param>
		/// <returns>The outcome.</returns>
		protected virtual Outcome Evaluate(object measuredValue)
		{
			return Outcome.Unspecified;
		}

		/// <summary>
		/// Judges a single value, or each element of an array value, with
		/// <see cref="PassesCheck"/>: the outcome is a pass only when every one passes.
		/// </summary>
		protected Outcome EvaluateEach(object measuredValue)
		{
			Array values = measuredValue as Array;
			if (values == null)
			{
				return PassesCheck(measuredValue) ? Outcome.Pass : Outcome.Fail;
			}

			foreach (object value in values)
			{
				if (!PassesCheck(value))
				{
					return Outcome.Fail;
				}
			}
			return Outcome.Pass;
		}

		/// <summary>
		/// Whether one value (not an array) passes the check. The base checker passes every value.
		/// </summary>
		protected virtual bool PassesCheck(object value)
		{
			return true;
		}

		/// <summary>
		/// Converts a value or limit to <see cref="CompareType"/>.
		/// </summary>
		protected object ToCompareType(object value)
		{
			if (value != null && m_compareType.IsInstanceOfType(value))
			{
				return value;
			}
			return Convert.ChangeType(value, m_compareType, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Compares a value with a limit, both taken as <see cref="CompareType"/>. Text compares
		/// character by character.
		/// </summary>
		/// <returns>Less than 0, 0 or more than 0 as the value is below, at or above the limit.</returns>
		protected int Compare(object value, object limit)
		{
			object compareValue = ToCompareType(value);
			object compareLimit = ToCompareType(limit);
			if (m_compareType == typeof(string))
			{
				return string.CompareOrdinal((string)compareValue, (string)compareLimit);
			}
			return ((IComparable)compareValue).CompareTo(compareLimit);
		}

		/// <summary>
		/// Whether a value equals a limit, both taken as <see cref="CompareType"/>.
		/// </summary>
		protected bool AreEqual(object value, object limit)
		{
			return object.Equals(ToCompareType(value), ToCompareType(limit));
		}

		/// <summary>
		/// Makes sure values of <see cref="CompareType"/> can be put in order.
		/// </summary>
		/// <exception cref="InvalidOperationException">The compare type has no order.</exception>
		protected void CheckCompareTypeOrdered()
		{
			if (!typeof(IComparable).IsAssignableFrom(m_compareType))
			{
				throw new InvalidOperationException(string.Format(
					"Values of type {0} cannot be compared against limits.", m_compareType.FullName));
			}
		}

		#endregion
	}
}
