// Stand-in for the results-management library: the table of units a value may be reported in.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// The SI units a value may be reported in: the base units and the named derived units.
	/// </summary>
	public class UnitCollection
	{
		private static readonly string[,] s_units = new string[,]
		{
			{ "m", "metre" },
			{ "kg", "kilogram" },
			{ "s", "second" },
			{ "A", "ampere" },
			{ "K", "kelvin" },
			{ "mol", "mole" },
			{ "cd", "candela" },
			{ "rad", "radian" },
			{ "sr", "steradian" },
			{ "Hz", "hertz" },
			{ "N", "newton" },
			{ "Pa", "pascal" },
			{ "J", "joule" },
			{ "W", "watt" },
			{ "C", "coulomb" },
			{ "V", "volt" },
			{ "F", "farad" },
			{ "\u03A9", "ohm" },
			{ "S", "siemens" },
			{ "Wb", "weber" },
			{ "T", "tesla" },
			{ "H", "henry" },
			{ "\u00B0C", "degree Celsius" },
			{ "lm", "lumen" },
			{ "lx", "lux" },
			{ "Bq", "becquerel" },
			{ "Gy", "gray" },
			{ "Sv", "sievert" },
			{ "kat", "katal" }
		};

		internal UnitCollection()
		{
		}

		/// <summary>
		/// The number of units.
		/// </summary>
		public int Count()
		{
			return s_units.GetLength(0);
		}

		/// <summary>
		/// The symbol of a unit, e.g. "V".
		/// </summary>
		/// <param name="index">The unit's index, 0 to <see cref="Count"/> - 1.</param>
		public string GetAbbreviated(int index)
		{
			return s_units[index, 0];
		}

		/// <summary>
		/// The full name of a unit, e.g. "volt".
		/// </summary>
		/// <param name="index">The unit's index, 0 to <see cref="Count"/> - 1.</param>
		public string GetFullName(int index)
		{
			return s_units[index, 1];
		}
	}
}
