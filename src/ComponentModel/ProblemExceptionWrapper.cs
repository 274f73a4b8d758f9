using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Wraps an exception in a problem.
	/// </summary>
	[System.Serializable]
	public class ProblemExceptionWrapper : Problem
	{
		/// <summary>
		/// Construct a ProblemExceptionWrapper.
		/// </summary>
		/// <param name="location">Identifies the location of the problem.</param>
		/// <param name="e">The exception being wrapped.</param>
		public ProblemExceptionWrapper(ProblemLocation location, Exception e)
			: base(location, e.Message, ProblemSeverity.Error)
		{
			FullDescription = ExceptionListSummary(e);
		}

		private string ExceptionListSummary(Exception e)
		{
			string summary = e.Message;

			// Walks the whole InnerException chain, so a three-deep exception gives three lines.
			while (e.InnerException != null)
			{
				e = e.InnerException;
				summary += "\r\n  " + e.Message;
			}

			return summary;
		}
	}
}
