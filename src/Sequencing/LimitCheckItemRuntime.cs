/*
 * Runs a limit-check item. At assembly it reads the definition's properties and builds a two-sided
 * checker for lower and upper limits; when no LowerLimit property exists, it builds a single-sided
 * checker against a Limit property instead. The chosen checker is registered as the run object.
 * Limits given as literal text are set once at assembly, while reference limits and the measured
 * value are read through accessors on every run. UserRun feeds the current values into the chosen
 * checker, runs the check and copies its outcome to the item, with report decorations chosen from
 * the compare type.
 */
using System;

using Agilent.TMFramework.Sequencing.Design;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.ResultsManagement;

namespace Agilent.TMFramework.Sequencing
{
    public class LimitCheckItemRuntime : SequenceItemRuntime
    {
        /// <summary>
        /// Property names looked up in the item definition; Limit takes the place of LowerLimit and
        /// UpperLimit for a single-sided check.
        /// </summary>
        public const string MinimumName = "LowerLimit";
        public const string MaximumName = "UpperLimit";
        public const string MeasuredValueName = "MeasuredValue";
        public const string ComparisonTypeName = "ComparisonType";
        public const string CompareTypeIdName = "CompareTypeId";
		public const string LimitName = "Limit";
		public const string ReportPrefixName = "ReportPrefix";
		public const string ReportUnitsName = "ReportUnits";
       	public const string ReportDigitsName = "ReportDigits";

        private NamedValue m_minimum = null;
        private ReferenceValueAccessor m_minimumValueAccessor = null;
        private NamedValue m_maximum = null;
        private ReferenceValueAccessor m_maximumValueAccessor = null;
        private NamedValue m_measuredValue = null;
        private ReferenceValueAccessor m_measuredValueAccessor = null;
        private TwoSidedLimitChecker m_limitChecker = new TwoSidedLimitChecker();
        private SingleSidedLimitChecker m_equalityChecker = new SingleSidedLimitChecker();
        /// <summary>
        /// Set when LowerLimit is missing; selects the single-sided checker in both UserAssemble
        /// and UserRun.
        /// </summary>
        private bool m_equalityCheck = false;
        private NamedValue m_reportPrefix = null;
        private NamedValue m_reportUnits = null;
        private NamedValue m_reportDigits = null;


		public LimitCheckItemRuntime()
		{
		}

		protected override bool UserAssemble()
		{
            // Both checkers are recreated, so each assembly starts from fresh limit settings.
            m_limitChecker = new TwoSidedLimitChecker();
            m_equalityChecker = new SingleSidedLimitChecker();
            
            m_minimum = (NamedValue) Definition.Properties.Find(MinimumName);
			// if no "Minimum", try to get "Limit".
			if (m_minimum == null)
			{
				m_minimum = (NamedValue) Definition.Properties.Find(LimitName);
				m_equalityCheck = true;
			}
				
            m_maximum = (NamedValue) Definition.Properties.Find(MaximumName);
            m_measuredValue = (NamedValue) Definition.Properties.Find(MeasuredValueName);
            NamedValue compareTypeId = (NamedValue) Definition.Properties.Find(CompareTypeIdName);
            // The compare type id must resolve to a type; otherwise assembly stops with an
            // ArgumentException.
            Type compareType = Agilent.TMFramework.Sequencing.Design.SequenceDefinition.GetType(compareTypeId.Text);
			if (compareType == null)
			{
				throw new ArgumentException(SR.GetString("TypeIdInvalid", compareTypeId.Text));
			}
            NamedValue comparisonType = (NamedValue) Definition.Properties.Find(ComparisonTypeName);
            m_reportPrefix = (NamedValue) Definition.Properties.Find(ReportPrefixName);
            m_reportUnits = (NamedValue) Definition.Properties.Find(ReportUnitsName);
            m_reportDigits = (NamedValue) Definition.Properties.Find(ReportDigitsName);

            Decorations decorations = BuildDecorations(compareType);
            // The measured value always gets an accessor, whatever its kind, so UserRun can read
            // it fresh each time.
            m_measuredValueAccessor = new ReferenceValueAccessor(RuntimeRoot, m_measuredValue, m_measuredValue.Text);
            // A reference limit gets an accessor and stays unset until run time; a literal limit
            // is read once through GetValue into whichever checker is in use.
            if (m_minimum.Kind == TextKind.Reference)
            {
                m_minimumValueAccessor = new ReferenceValueAccessor(RuntimeRoot, m_minimum, m_minimum.Text);
            }
			else if (m_equalityCheck)
			{
				m_equalityChecker.Limit = m_minimum.GetValue();
			}
            else
            {
                m_limitChecker.LowerLimit = m_minimum.GetValue();
            }
			// UpperLimit is read only for the two-sided check.
			if (!m_equalityCheck)
			{
				if (m_maximum.Kind == TextKind.Reference)
				{
					m_maximumValueAccessor = new ReferenceValueAccessor(RuntimeRoot, m_maximum, m_maximum.Text);
				}
				else
				{
					m_limitChecker.UpperLimit = m_maximum.GetValue();
				}
			}

			if (m_equalityCheck)
			{
	            m_equalityChecker.CompareType = compareType;
				if (m_equalityChecker.CompareType == null)
				{
					throw new ArgumentException(SR.GetString("TypeIdInvalid", compareTypeId.Text));
				}
				// The ComparisonType property's value is cast to the single-sided enum here and to
				// the two-sided enum below.
				m_equalityChecker.ComparisonType = (SingleSidedComparisonType) comparisonType.GetValue();
				m_equalityChecker.ReportingName = ReportingName;
				m_equalityChecker.Locator = Locator;
				m_equalityChecker.Decorations = decorations;
				// Each checker is fully configured, registered through SetRunObject and only then
				// assembled.
				SetRunObject(m_equalityChecker);
				m_equalityChecker.Assemble();
			}
			else
			{
				m_limitChecker.CompareType =  SequenceDefinition.GetType(compareTypeId.Text);
				if (m_limitChecker.CompareType == null)
				{
					throw new ArgumentException(SR.GetString("TypeIdInvalid", compareTypeId.Text));
				}
				m_limitChecker.ComparisonType = (TwoSidedComparisonType) comparisonType.GetValue();
				m_limitChecker.ReportingName = ReportingName;
				m_limitChecker.Locator = Locator;
				m_limitChecker.Decorations = decorations;
				SetRunObject(m_limitChecker);
				m_limitChecker.Assemble();
			}

            return true;
		}

		/// <summary>
		/// Depends on UserAssemble having chosen the checker and built the accessors. Each run
		/// reads the measured value and any reference limits fresh, so values produced by earlier
		/// items are used.
		/// </summary>
		protected override void UserRun()
		{
			if (m_equalityCheck)
			{
				m_equalityChecker.MeasuredValue = m_measuredValueAccessor.GetReferenceValue();
				if (m_minimumValueAccessor!= null)
				{
					m_equalityChecker.Limit = m_minimumValueAccessor.GetReferenceValue();
				}

				m_equalityChecker.Check();
				ItemOutcome = m_equalityChecker.Outcome;
			}
			else
			{
				m_limitChecker.MeasuredValue = m_measuredValueAccessor.GetReferenceValue();
				if (m_minimumValueAccessor!= null)
				{
					m_limitChecker.LowerLimit = m_minimumValueAccessor.GetReferenceValue();
				}
				if (m_maximumValueAccessor != null)
				{
					m_limitChecker.UpperLimit = m_maximumValueAccessor.GetReferenceValue();
				}
       
				m_limitChecker.Check();
				ItemOutcome = m_limitChecker.Outcome;
			}
		}

		/// <summary>
		/// Chooses decorations by compare type. A string gets string decorations. A double or float
		/// gets float decorations, taking units, SI prefix and significant digits from whichever
		/// Report properties are present. A long, byte, short or int gets integer decorations, and
		/// any other type gets plain Decorations.
		/// </summary>
		private Decorations BuildDecorations(Type compareType)
		{
			Decorations decorations = null;
			if (compareType == typeof(string))
			{
				StringDecorations stringDecorations = new StringDecorations();
				decorations = stringDecorations;
			}
			else if (compareType == typeof(double) || compareType == typeof(float))
			{
				FloatDecorations floatDecorations = new FloatDecorations();
				if (m_reportUnits != null)
				{
					floatDecorations.Units = m_reportUnits.Text;
				}
				if (m_reportPrefix != null)
				{
					floatDecorations.Prefix = (SiPrefix) m_reportPrefix.GetValue();
				}
				if (m_reportDigits != null)
				{
					// The ReportDigits value is cast to short for the significant-digit count.
					floatDecorations.SignificantDigits = (short) m_reportDigits.GetValue();
				}
				decorations = floatDecorations;
			}
			else if (compareType == typeof(long) || compareType == typeof(byte) || compareType == typeof(short) || compareType == typeof(int))
			{
				IntegerDecorations integerDecorations = new IntegerDecorations();
				decorations = integerDecorations;
			}
			else
			{
				decorations = new Decorations();
			}
			return decorations;
		}

	}
}
