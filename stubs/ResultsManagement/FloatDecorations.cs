// Stand-in for the results-management library: decorations of a real value (prefix, units, digits).
using System;
using System.Globalization;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// Decorations of a real value: it is scaled by an SI prefix, rounded to a number of
	/// significant digits and followed by its units, e.g. 0.0123 with Milli, 3 digits and "V"
	/// shows as "12.3 mV".
	/// </summary>
	[Serializable]
	public class FloatDecorations : Decorations
	{
		private string m_units = string.Empty;
		private SiPrefix m_prefix = SiPrefix.None;
		private short m_significantDigits;

		/// <summary>
		/// Construct decorations for a real value.
		/// </summary>
		public FloatDecorations()
		{
		}

		#region properties

		/// <summary>
		/// The units of the value, e.g. "V" or "volt"; empty for none.
		/// </summary>
		public string Units
		{
			get { return m_units; }
			set { m_units = value; }
		}

		/// <summary>
		/// The SI prefix the value is scaled by.
		/// </summary>
		public SiPrefix Prefix
		{
			get { return m_prefix; }
			set { m_prefix = value; }
		}

		/// <summary>
		/// The number of significant digits shown; 0 shows every digit.
		/// </summary>
		public short SignificantDigits
		{
			get { return m_significantDigits; }
			set { m_significantDigits = value; }
		}

		#endregion

		/// <summary>
		/// Scales the value by the prefix, rounds it to the significant digits and adds the
		/// prefix symbol and the units.
		/// </summary>
		protected override string FormatElement(object value)
		{
			if (!(value is IConvertible) || value is string)
			{
				return base.FormatElement(value);
			}

			// Scaling by a whole power of ten, multiplied or divided, keeps 0.0123 at 12.3 mV.
			double scaled = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			int exponent = (int)m_prefix;
			if (exponent < 0)
			{
				scaled *= Math.Pow(10, -exponent);
			}
			else
			{
				scaled /= Math.Pow(10, exponent);
			}
			if (m_significantDigits > 0)
			{
				// Rounded through the "G" format, then shown without its exponent where it has none
				// of its own: 1000 to 3 digits shows as 1000, not 1E+03.
				string rounded = scaled.ToString("G" + m_significantDigits.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
				scaled = double.Parse(rounded, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			string text = scaled.ToString("R", CultureInfo.InvariantCulture);

			string suffix = PrefixSymbol(m_prefix) + ((m_units == null) ? string.Empty : m_units);
			if (suffix.Length > 0)
			{
				text += " " + suffix;
			}
			return text;
		}

		private static string PrefixSymbol(SiPrefix prefix)
		{
			switch (prefix)
			{
				case SiPrefix.Femto:	return "f";
				case SiPrefix.Pico:		return "p";
				case SiPrefix.Nano:		return "n";
				case SiPrefix.Micro:	return "\u00B5";
				case SiPrefix.Milli:	return "m";
				case SiPrefix.Kilo:		return "k";
				case SiPrefix.Mega:		return "M";
				case SiPrefix.Giga:		return "G";
				case SiPrefix.Tera:		return "T";
				default:				return string.Empty;
			}
		}
	}
}
