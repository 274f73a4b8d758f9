// Stand-in for the results-management library: building the paths results are published under.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// Builds results paths. A path is "/" followed by field names separated by "/", e.g.
	/// "/MySequence/Main/Check1".
	/// </summary>
	public sealed class ResultsHelper
	{
		private const string c_separator = "/";

		private ResultsHelper()
		{
		}

		/// <summary>
		/// The path of the root, under which every result is published.
		/// </summary>
		public static string InitialAbsolutePath()
		{
			return c_separator;
		}

		/// <summary>
		/// The path of a field under another path.
		/// </summary>
		/// <param name="path">The path to add to; null stands for the root.</param>
		/// <param name="fieldName">The field's name.</param>
		/// <returns>The path of the field.</returns>
		public static string AppendFieldPath(string path, string fieldName)
		{
			if (path == null)
			{
				path = InitialAbsolutePath();
			}
			if (path.EndsWith(c_separator))
			{
				return path + fieldName;
			}
			return path + c_separator + fieldName;
		}
	}
}
