using System.Resources;
using System.Text.RegularExpressions;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The Validation class provides validation tools for users of definition objects.
	/// </summary>
	public class Validation
	{
		/// <summary>
		/// One static lock serializes all validation across threads, including the type lookup and
		/// message building.
		/// </summary>
		static private object m_synchLock = new object();

		#region Public Methods

		/// <summary>
		/// Validate whether the given name follows definition naming standards.
		/// </summary>
		/// <param name="name"> The name to validate. </param>
		static public void ValidateName(string name)
		{						
			lock(m_synchLock)
			{
				// A valid name begins with a letter, followed by any combination of letters, numbers, underscores and periods
				if(!Regex.Match(name, "^[a-zA-Z]{1}[a-zA-Z0-9_\\.]*$").Success)
				{
					throw new System.ArgumentException(SR.GetString("NameInvalid", name));				
				}
			}
		}

		/// <summary>
		/// Validate whether the given type id is valid for use in sequence definitions.
		/// </summary>
		/// <param name="typeId"> The type id to validate. </param>
		static public void ValidateTypeId(string typeId)
		{						
			lock(m_synchLock)
			{
				// Keep in mind that TypeID may be empty string or null
				if( (typeId == null) || (typeId.Length == 0) )
					return;
				// A type id is valid only if SequenceDefinition can resolve it to a Type;
				// otherwise an ArgumentException is thrown.
				System.Type resultType = SequenceDefinition.GetType(typeId);
				if(resultType == null)
				{
					throw new System.ArgumentException(SR.GetString("TypeIdInvalid", typeId));							

				}
			}
		}
		

		/// <summary>
		/// Get a description of a set of problems encountered by a definition object.
		/// </summary>
		/// <param name="problems"> The list of problems to describe. </param>
		/// <returns> A message describing the list of problems.  </returns>
		static public string ProblemsDescription(ProblemList problems)
		{
			// A null or empty list gives an empty string, not the header line.
			if ((problems == null) || (problems.Count == 0))
				return string.Empty;

			lock(m_synchLock)
			{								
				// Build up the error/local validation message.
				string errMsg = string.Format("{0}\r\n", SR.GetString("DefinitionInvalid"));
				foreach (Problem prob in problems)
				{
					// Each problem adds a two-line entry after the header, so two problems give
					// five lines of text.
					errMsg += string.Format("Location '{0}':\r\n  {1}\r\n", prob.LocationHint, prob.FullDescription);
				}
				return errMsg;
			}
		}
		#endregion
	}
}
