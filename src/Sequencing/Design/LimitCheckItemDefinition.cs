/*
 * Describes a limit check on a measured value, and produces from its named properties both a
 * one-line readable summary and a list of validation problems. ToString and Validate look up the
 * same properties by name: MeasuredValue, ComparisonType, and then either LowerLimit with
 * UpperLimit or a single Limit. Whether LowerLimit exists decides the mode. When it is absent,
 * Limit is read instead and the item is handled as single-sided, which also decides which
 * comparison enum is expected. Failures while building the summary become a fixed fallback text,
 * while Validate gathers problems into a list.
 */
using System;
using Agilent.TMFramework.ComponentModel;
using SingleSidedComparisonType = Agilent.TMFramework.ComponentModel.LimitCheckers.SingleSidedComparisonType;
using TwoSidedComparisonType = Agilent.TMFramework.ComponentModel.LimitCheckers.TwoSidedComparisonType;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	///   <p>An item definition for a <see cref="LimitCheckItemRuntime"/>.</p>
	/// </summary>
	public class LimitCheckItemDefinition : SequenceItemDefinition 
	{
		/// <summary>
		///   <p>Initializes a new instance of the <see cref='Agilent.TMFramework.Sequencing.Design.LimitCheckItemDefinition'/> class.</p>
		/// </summary>
		public LimitCheckItemDefinition()
		{
			// Undo is switched off only around the TypeId assignment, so that assignment runs with
			// AllowUndo false and the new instance ends up with AllowUndo true.
			AllowUndo = false;
			// Links this definition to its runtime class by storing the runtime type's full name.
			TypeId = typeof (LimitCheckItemRuntime).FullName;
			AllowUndo = true;
		}

		/// <summary>
		/// Returns a string representation of the item definition.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="LimitCheckItemDefinition"/>.
		/// </returns>
		public override string ToString()
		{
			string summary = string.Empty;

			try
			{
				NamedValue measuredValue = Properties.Find("MeasuredValue") as NamedValue;
				// Placeholder texts stand in for missing properties, so a partly configured item
				// still yields a readable summary.
				string measuredValueText = "Value???";
				if (measuredValue != null)
				{
					measuredValueText = measuredValue.Text;
				}

				NamedValue comparisonType = Properties.Find("ComparisonType") as NamedValue;

				// LowerLimit present means two-sided; otherwise Limit is tried and the
				// single-sided path is chosen even if Limit is also missing.
				NamedValue lowerOrSingleLimit = Properties.Find("LowerLimit") as NamedValue;
				bool singleSided = false;
				if (lowerOrSingleLimit == null)
				{
					lowerOrSingleLimit = Properties.Find("Limit") as NamedValue;
					singleSided = true;
				}
				string lowerOrSingleLimitText = "Limit???";
				// An empty limit text also falls back to the placeholder, whereas an empty
				// measured value text is used as is.
				if (lowerOrSingleLimit != null &&
					lowerOrSingleLimit.Text.Length > 0)
				{
					lowerOrSingleLimitText = lowerOrSingleLimit.Text;
				}

				NamedValue upperLimit = Properties.Find("UpperLimit") as NamedValue;
				string upperLimitText = "Maximum???";
				if (upperLimit != null && 
					upperLimit.Text.Length > 0)
				{
					upperLimitText = upperLimit.Text;
				}

				if (singleSided)
				{
					// Comparison cases append an operator and the limit to the measured text, for
					// example "V > 5"; Publish replaces the whole summary instead.
					summary = measuredValueText;
					// A missing ComparisonType makes this call throw, which ends in the catch and
					// the "Invalid LimitCheck Item" text.
					object enumValue = comparisonType.GetValue();
					// Any value that is not a single-sided enum, such as a two-sided value or
					// null, is treated as Publish.
					SingleSidedComparisonType enumComparisonType = SingleSidedComparisonType.Publish;
					if (enumValue is SingleSidedComparisonType)
						enumComparisonType = (SingleSidedComparisonType)enumValue;

					switch (enumComparisonType)
					{
						case SingleSidedComparisonType.Publish:
							summary = "Publish " + measuredValueText;
							break;
						case SingleSidedComparisonType.EqualTo:
							summary += " = " + lowerOrSingleLimitText;
							break;
						case SingleSidedComparisonType.NotEqualTo:
							summary += " != " + lowerOrSingleLimitText;
							break;
						case SingleSidedComparisonType.GreaterThan:
							summary += " > " + lowerOrSingleLimitText;
							break;
						case SingleSidedComparisonType.GreaterThanOrEqualTo:
							summary += " >= " + lowerOrSingleLimitText;
							break;
						case SingleSidedComparisonType.LessThan:
							summary += " < " + lowerOrSingleLimitText;
							break;
						case SingleSidedComparisonType.LessThanOrEqualTo:
							summary += " <= " + lowerOrSingleLimitText;
							break;
						default:
							// Reached only for enum values outside the named cases.
							summary += " ??? " + lowerOrSingleLimitText;
							break;
					}
				}
				else
				{
					object enumValue = comparisonType.GetValue();
					// As in the single-sided path, anything that is not a two-sided enum value
					// falls back to Publish.
					TwoSidedComparisonType enumComparisonType = TwoSidedComparisonType.Publish;
					if (enumValue is TwoSidedComparisonType)
						enumComparisonType = (TwoSidedComparisonType)enumValue;

					switch (enumComparisonType)
					{
						case TwoSidedComparisonType.Publish:
							summary = "Publish " + measuredValueText;
							break;
						case TwoSidedComparisonType.InsideExclusive:
							// With lower limit 1, upper limit 9 and measured value V this gives "1
							// < V < 9"; the inclusive variants change only which side uses "<=".
							summary = lowerOrSingleLimitText + " < " + measuredValueText
								+ " < " + upperLimitText;
							break;
						case TwoSidedComparisonType.LowerInclusive:
							summary = lowerOrSingleLimitText + " <= " + measuredValueText
								+ " < " + upperLimitText;
							break;
						case TwoSidedComparisonType.UpperInclusive:
							summary = lowerOrSingleLimitText + " < " + measuredValueText
								+ " <= " + upperLimitText;
							break;
						case TwoSidedComparisonType.InsideInclusive:
							summary = lowerOrSingleLimitText + " <= " + measuredValueText
								+ " <= " + upperLimitText;
							break;
						case TwoSidedComparisonType.OutsideExclusive:
							// Outside cases print two clauses joined by "or", repeating the
							// measured value; OutsideExclusive gives "1 >= V or V >= 9".
							summary = lowerOrSingleLimitText + " >= "
								+ measuredValueText + " or " + measuredValueText
								+ " >= " + upperLimitText;
							break;
						case TwoSidedComparisonType.OutsideLowerInclusive:
							// With limits 1 and 9 this gives "1 > V or V >= 9".
							summary = lowerOrSingleLimitText + " > " + measuredValueText
								+ " or " + measuredValueText + " >= " + upperLimitText;
							break;
						case TwoSidedComparisonType.OutsideInclusive:
							summary = lowerOrSingleLimitText + " > " + measuredValueText
								+ " or " + measuredValueText + " > " + upperLimitText;
							break;
						default:
							summary = lowerOrSingleLimitText + " ??? "
								+ measuredValueText + " ??? " + upperLimitText;
							break;
					}
				}
			}
			catch
			{
				// Any exception while building the text replaces the whole summary.
				summary = "Invalid LimitCheck Item";
			}
			// Every path, including the fallback, goes through the truncation.
			return TruncateSummary(summary);
		}

		/// <summary>
		///   <p>This overridden method validates an item definition.</p>
		/// </summary>
		/// <returns/>
		public override ProblemList Validate()
		{
			// Starts from the base class problems and adds property checks to that list.
			ProblemList problems = base.Validate();

			bool singleSided = false;

			NamedValue measuredValue = Properties.Find("MeasuredValue") as NamedValue;
			if (measuredValue == null)
			{
				// Each problem added here is located at "Properties", with a hint of this item's
				// FullName followed by ".Properties".
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "MeasuredValue"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else if (measuredValue.Kind != TextKind.Reference && AllowReferenceValidation)
			{
				// When reference validation is on, the measured value must be a reference, and a
				// literal is reported by its text.
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("ResultNotReference", measuredValue.Text), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else
			{
				// The measured value's own validation is merged only when neither earlier branch
				// reported a problem.
				ProblemList.Merge(ref problems, measuredValue.Validate(), "Properties");
			}

			NamedValue comparisonType = Properties.Find("ComparisonType") as NamedValue;
			if (comparisonType == null)
			{
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "ComparisonType"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			// combination not found
			else if (comparisonType.Kind == TextKind.NullValue)
			{
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), "Invalid comparison combination.", ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}

			if (comparisonType != null)
			{
				// Publish compares against no limits, so for either enum's Publish value the limit
				// checks are skipped and the list is returned early.
				object enumValue = comparisonType.GetValue();
				if (enumValue is TwoSidedComparisonType && (TwoSidedComparisonType)enumValue == TwoSidedComparisonType.Publish)
					return problems;
				if (enumValue is SingleSidedComparisonType && (SingleSidedComparisonType)enumValue == SingleSidedComparisonType.Publish)
					return problems;
			}

			// Same mode detection as in ToString, so both methods agree on which limits exist.
			NamedValue lowerOrSingleLimit = Properties.Find("LowerLimit") as NamedValue;
			if (lowerOrSingleLimit == null)
			{
				lowerOrSingleLimit = Properties.Find("Limit") as NamedValue;
				singleSided = true;
			}
			if (lowerOrSingleLimit == null)
			{
				// If neither LowerLimit nor Limit exists, only LowerLimit is reported as not
				// found, and singleSided is true, so UpperLimit is not checked at all.
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "LowerLimit"), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else if (lowerOrSingleLimit.Kind == TextKind.NullValue)
			{
				// "Minimum" is the label used for a single Limit as well as for LowerLimit.
				Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("ValueInvalidForType", "<nothing>", "Minimum", lowerOrSingleLimit.TypeId), ProblemSeverity.Error);
				problem.LocationHint = FullName + ".Properties";
				Problem.Add(ref problems, problem);
			}
			else
			{
				ProblemList.Merge(ref problems, lowerOrSingleLimit.Validate(), "Properties");
			}

			// The upper limit is required and checked only for two-sided items.
			if (!singleSided)
			{
				NamedValue upperLimit = Properties.Find("UpperLimit") as NamedValue;
				if (upperLimit == null)
				{
					Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("PropertyNotFound", "UpperLimit"), ProblemSeverity.Error);
					problem.LocationHint = FullName + ".Properties";
					Problem.Add(ref problems, problem);
				}
				else if (upperLimit.Kind == TextKind.NullValue)
				{
					Problem problem = new Problem(new ProblemLocation("Properties", ProblemIdKind.Property), SR.GetString("ValueInvalidForType", "<nothing>", "Maximum", upperLimit.TypeId), ProblemSeverity.Error);
					problem.LocationHint = FullName + ".Properties";
					Problem.Add(ref problems, problem);
				}
				else
				{
					ProblemList.Merge(ref problems, upperLimit.Validate(), "Properties");
				}
			}

			return problems;
		}
	}
}
