// Stand-in for the results-management library: one published result.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// A value published under a results path, with its verdict and the decorations that tell
	/// how to present it.
	/// </summary>
	[Serializable]
	public class Result
	{
		private string m_path;
		private string m_name;
		private object m_value;
		private ResultStatus m_status;
		private Decorations m_decorations;

		/// <summary>
		/// Construct a result.
		/// </summary>
		/// <param name="path">The results path (see <see cref="ResultsHelper"/>).</param>
		/// <param name="name">The name the result is reported under.</param>
		/// <param name="value">The value.</param>
		/// <param name="status">The verdict.</param>
		/// <param name="decorations">How to present the value; null for plain.</param>
		public Result(string path, string name, object value, ResultStatus status, Decorations decorations)
		{
			m_path = path;
			m_name = name;
			m_value = value;
			m_status = status;
			m_decorations = (decorations == null) ? new Decorations() : decorations;
		}

		#region properties

		/// <summary>
		/// The results path the value was published under.
		/// </summary>
		public string Path
		{
			get { return m_path; }
		}

		/// <summary>
		/// The name the result is reported under.
		/// </summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// The value.
		/// </summary>
		public object Value
		{
			get { return m_value; }
		}

		/// <summary>
		/// The verdict.
		/// </summary>
		public ResultStatus Status
		{
			get { return m_status; }
		}

		/// <summary>
		/// How to present the value.
		/// </summary>
		public Decorations Decorations
		{
			get { return m_decorations; }
		}

		#endregion

		/// <summary>
		/// Renders the result as "path = value (status)", the value presented by its decorations.
		/// </summary>
		public override string ToString()
		{
			return m_path + " = " + m_decorations.Format(m_value) + " (" + m_status + ")";
		}
	}
}
