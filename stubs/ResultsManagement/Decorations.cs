// Stand-in for the results-management library: how a published value is to be presented.
using System;
using System.Globalization;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// Tells how a published value is presented. The plain decorations show the value as it is.
	/// </summary>
	[Serializable]
	public class Decorations
	{
		/// <summary>
		/// Construct plain decorations.
		/// </summary>
		public Decorations()
		{
		}

		/// <summary>
		/// Renders a value as these decorations present it. An array is rendered element by
		/// element, separated by commas.
		/// </summary>
		/// <param name="value">The value to render.</param>
		/// <returns>The text of the value.</returns>
		public string Format(object value)
		{
			Array array = value as Array;
			if (array == null)
			{
				return FormatElement(value);
			}

			string[] texts = new string[array.Length];
			int i = 0;
			foreach (object element in array)
			{
				texts[i++] = FormatElement(element);
			}
			return string.Join(",", texts);
		}

		/// <summary>
		/// Renders one value, not an array.
		/// </summary>
		protected virtual string FormatElement(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
