using System;
using System.Collections;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// This class is not typically used by user programs.
	/// It is used internally by the Design Libraries for the <see cref="LogItemDefinition"/> class.
	/// </summary>
	/// <remarks>
	/// Class contains static methods to parse and transform human-friendly format strings
	/// (with element names enclosed in braces) into format strings with integer element
	/// indexes as required by the .NET <see cref="String.Format(String,Object[])"/> method.
	/// </remarks>
	public class FormatParser
	{
		#region Constructor

		/// <summary>
		/// The constructor is private because the class exposes only static members.
		/// </summary>
		private FormatParser()
		{
		}

		#endregion	// Constructor

		#region Public Methods

		/// <summary>
		/// Converts and enhance format specifier into a stadard string format specifier.
		/// <remarks>
		/// Takes an enhanced format specifier and first extracts element names in curly brackets
		/// and second converts into a standard format specifier.
		/// </remarks>
		/// </summary>
		/// <param name="enhancedFormat">Enhanced format specifier. i.e. "Text: {a}, {b}"</param>
		/// <param name="elementNames">Returned name strings for the elements, specified in the enhancedFormat. For example: "Text: {a}, {b}" would return {"a", "b"}</param>
		/// <returns>Returns the standard format string.</returns>
		public static string ConvertEnhancedFormat(string enhancedFormat, out string[] elementNames)
		{
			// The output keeps each "{" and, where present, the ",alignment" or ":format" suffix.
			// Each name is replaced by its 0-based position, for example "Text: {a}, {b:F2}"
			// becomes "Text: {0}, {1:F2}" with names {"a","b"}.
			string standardFormat = String.Empty;

			ArrayList names = new ArrayList();

			int startIndex = 0;
			int elementIndex = 0;
			if (enhancedFormat == null || enhancedFormat.Length == 0)
			{
				// Return empty arrays.
				elementNames = new string[0];
				return String.Empty;
			}

			do
			{
				int itemStart = NextFormatItemIndex(enhancedFormat, startIndex);

				if (itemStart >= 0)
				{
					// This copies the text up to and including the opening brace.
					standardFormat += Unescape(enhancedFormat.Substring(startIndex, itemStart - startIndex + 1));
					
					int itemEnd = ElementEndIndex(enhancedFormat, itemStart);

					if (itemEnd > itemStart)
					{
						string elementName = enhancedFormat.Substring(itemStart + 1, itemEnd - itemStart - 1);
						names.Add(elementName);
						standardFormat += elementIndex.ToString();

						// The next scan resumes at the closing brace or separator, so that
						// character and any format suffix are copied with the following text.
						startIndex = itemEnd;
						elementIndex++;
					}
					else
					{
						// The message repeats the input under a "V" marker padded to sit just
						// before the unmatched brace.
						string s = String.Format("Format item missing end brace\r\n{0," + (itemStart-1).ToString() + "}V\r\n{1}"," ",enhancedFormat);
						throw new System.ArgumentException(s);
					}
				}
				else
				{
					standardFormat += Unescape(enhancedFormat.Substring(startIndex));
					startIndex = enhancedFormat.Length;
				}

			} while (startIndex < enhancedFormat.Length);

			elementNames = new string[names.Count];
			for (int i = 0; i < names.Count; i++)
			{
				elementNames[i] = names[i] as string;
			}

			return standardFormat;

		}

		#endregion		// Public Methods

		#region Private Methods

		private static int NextFormatItemIndex(string formatString, int startIndex)
		{
			if (formatString == null || formatString.Length == 0)
			{
				return -1;
			}
			int iStart = startIndex;
			while (iStart < formatString.Length)
			{
				iStart = formatString.IndexOf(s_startBrace, iStart);
				if (iStart < 0)
				{
					return iStart;
				}
				// A brace preceded by a backslash is skipped as escaped; Unescape doubles it in
				// the output.
				if (iStart > 0 && formatString[iStart - 1] == s_escapeChar)
				{
					iStart++;
				}
				else
				{
					return iStart;
				}
			}

			return -1;
		}

		// An escaped brace becomes the doubled brace that String.Format reads as one brace.
		private static string Unescape(string text)
		{
			return text.Replace(s_escapeChar + s_startBrace, "{{").Replace(s_escapeChar + s_endBrace, "}}");
		}

		private static int ElementEndIndex(string formatString, int itemStartIndex)
		{
			int itemEnd = formatString.IndexOf(s_endBrace, itemStartIndex);
			if (itemEnd < 0)
			{
				return itemEnd;
			}

			// The search for "," and ":" ends one character before the closing brace. Whichever
			// separator comes first ends the element name.
			int iSplit = formatString.IndexOf(s_alignmentSeparator, itemStartIndex,itemEnd - itemStartIndex - 1);
			int iFormat = formatString.IndexOf(s_formatSeparator, itemStartIndex, itemEnd - itemStartIndex - 1);
			if (iSplit < 0 || (iFormat >= 0 && iFormat < iSplit))
			{
				iSplit = iFormat;
			}
			// iSplit is always greater than the opening brace index when found, so testing for > 0
			// works as a found test.
			if (iSplit > 0)
			{
				return iSplit;
			}
			else
			{
				return itemEnd;
			}
		}

		#endregion
		#region Private members

		private const string s_startBrace = "{";
		private const string s_endBrace = "}";
		private const string s_alignmentSeparator = ",";
		private const string s_formatSeparator = ":";
		private const char s_escapeChar = '\\';
	
		#endregion	// Private members
	}
}
