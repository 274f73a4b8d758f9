// Stand-in for the results-management library: the SI prefixes a reported value may be scaled by.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// An SI prefix. Each value is the power of ten the prefix stands for.
	/// </summary>
	public enum SiPrefix
	{
		/// <summary>10^-15 (f).</summary>
		Femto = -15,

		/// <summary>10^-12 (p).</summary>
		Pico = -12,

		/// <summary>10^-9 (n).</summary>
		Nano = -9,

		/// <summary>10^-6 (µ).</summary>
		Micro = -6,

		/// <summary>10^-3 (m).</summary>
		Milli = -3,

		/// <summary>No prefix: the value is reported as it is.</summary>
		None = 0,

		/// <summary>10^3 (k).</summary>
		Kilo = 3,

		/// <summary>10^6 (M).</summary>
		Mega = 6,

		/// <summary>10^9 (G).</summary>
		Giga = 9,

		/// <summary>10^12 (T).</summary>
		Tera = 12
	}
}
