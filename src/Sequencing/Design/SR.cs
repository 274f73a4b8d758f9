using System;
using System.Globalization;
using System.Resources;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The library's message strings, read from SR.resx beside this file.
	/// </summary>
	internal sealed class SR
	{
		private static ResourceManager s_resources = new ResourceManager(typeof(SR));

		private SR()
		{
		}

		/// <summary>
		/// Gets the string of the given name.
		/// </summary>
		public static string GetString(string name)
		{
			return s_resources.GetString(name, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Gets the string of the given name, formatted with the given arguments.
		/// </summary>
		public static string GetString(string name, params object[] args)
		{
			string format = GetString(name);
			if (format == null || args == null || args.Length == 0)
				return format;
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}
