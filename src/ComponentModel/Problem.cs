using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Describes a single issue or problem.
	/// </summary>
	public class Problem : MarshalByRefObject
	{
		#region private data

		/// <summary>
		/// A problem holds the head of a location chain; setting it links that head back to this
		/// problem.
		/// </summary>
		private ProblemLocation m_problemLocation;
		private string m_locationHint;
		private string m_summaryDescription;
		private ProblemSeverity m_severity = ProblemSeverity.Error;
		private string m_fullDescription = string.Empty;
		private string m_helpUrl = string.Empty;

		#endregion

		#region public construction

		/// <summary>
		/// Construct a new Problem object.
		/// </summary>
		/// <param name="location">Indicates the location of the problem.</param>
		/// <param name="summaryDescription">This is a short textual description of the problem.</param>
		/// <param name="severity">Indicates the severity of this problem.</param>
		public Problem(ProblemLocation location, string summaryDescription, ProblemSeverity severity)
		{
			// Assigned through the property rather than the field so the location's back reference
			// to this problem is set.
			this.ProblemLocation = location;
			m_summaryDescription = summaryDescription;
			m_severity = severity;
		}

		/// <summary>
		/// Construct a new Problem object.
		/// </summary>
		/// <param name="collectionName">The collection in which the problem occurred.</param>
		/// <param name="index">The index in the collection in which the problem occurred.</param>
		/// <param name="summaryDescription">This is a short textual description of the problem.</param>
		/// <param name="severity">Indicates the severity of this problem.</param>
		public Problem(string collectionName, int index, string summaryDescription, ProblemSeverity severity)
		{
			this.ProblemLocation = new ProblemLocation(collectionName, ProblemIdKind.Collection);
			// Gives a location such as "Steps[3]": the collection node first, then the index node
			// chained as Next.
			this.ProblemLocation.Next = new ProblemLocation(index.ToString(), ProblemIdKind.Index);
			m_summaryDescription = summaryDescription;
			m_severity = severity;
		}

		/// <summary>
		/// Construct a new Problem object.
		/// </summary>
		/// <param name="location">Indicates the location of the problem.</param>
		/// <param name="summaryDescription">This is a short textual description of the problem.</param>
		/// <param name="severity">Indicates the severity of this problem.</param>
		/// <param name="fullDescription">This is a more detailed descirption of the problem.</param>
		public Problem(ProblemLocation location, string summaryDescription, ProblemSeverity severity, string fullDescription)
		{
			this.ProblemLocation = location;
			m_summaryDescription = summaryDescription;
			m_severity = severity;
			m_fullDescription = fullDescription;
		}

		/// <summary>
		/// Construct a new Problem object.
		/// </summary>
		/// <param name="location">Indicates the location of the problem.</param>
		/// <param name="summaryDescription">This is a short textual description of the problem.</param>
		/// <param name="severity">Indicates the severity of this problem.</param>
		/// <param name="fullDescription">This is a more detailed descirption of the problem.</param>
		/// <param name="locationHint">This is a hint about the location.  If not specified, the location hint will default to the serialized problem location.</param>
		public Problem(ProblemLocation location, string summaryDescription, ProblemSeverity severity, string fullDescription, string locationHint)
		{
			this.ProblemLocation = location;
			m_summaryDescription = summaryDescription;
			m_severity = severity;
			m_fullDescription = fullDescription;
			m_locationHint = locationHint;
		}

		#endregion

		#region public properties

		/// <summary>
		/// Indicates the location of the problem.
		/// </summary>
		public ProblemLocation ProblemLocation
		{
			get	{ return m_problemLocation; }
			set
			{
				if (value != null)
				{
					// Only the head node gets the back reference; nodes further down the chain are
					// not updated.
					value.Problem = this;
				}
				m_problemLocation = value;
			}
		}

		/// <summary>
		/// This is a hint about the location.  If not explicitly set, the location hint will be
		/// based on the serialized problem location.
		/// </summary>
		public string LocationHint
		{
			get
			{
				// A null or empty hint falls back to the rendered location chain, and to an empty
				// string when there is no location.
				if (m_locationHint != null && m_locationHint.Length > 0)
				{
					return m_locationHint;
				}
				else if (this.ProblemLocation != null)
				{
					return this.ProblemLocation.ToString();
				}
				return string.Empty;
			}
			set
			{
				m_locationHint = value;
			}
		}

		/// <summary>
		/// This determines whether the problem is treated as an (Error, Warning, MessageType) message box.
		/// </summary>
		public ProblemSeverity Severity
		{
			get { return m_severity; }
		}

		/// <summary>
		/// This is a short textual description of the problem.
		/// </summary>
		public string SummaryDescription
		{
			get { return m_summaryDescription; }
		}

		/// <summary>
		/// This is a more detailed descirption of the problem.
		/// </summary>
		public string FullDescription
		{
			get
			{
				// Passing null as the full description is not caught here, because only an exact
				// empty string falls back to the summary.
				if (m_fullDescription == string.Empty)
				{
					return m_summaryDescription;
				}
				return m_fullDescription;
			}
			set
			{
				m_fullDescription = value;
			}
		}

		/// <summary>
		/// This provides a link to help the user with this problem.  Can be null.
		/// </summary>
		public string HelpUrl
		{
			get	{ return m_helpUrl; }
			set	{ m_helpUrl = value; }
		}

		#endregion

		#region public methods

		/// <summary>
		/// Renders this problem as a string.  Useful for debug output.
		/// </summary>
		/// <returns>String rendering of this problem</returns>
		public override string ToString()
		{
			// Uses the derived hint and description, so a problem with no location still renders
			// as "Problem at '':".
			return string.Format("Problem at '{0}':\r\n  {1}", LocationHint, FullDescription);
		}

		/// <summary>
		/// Utility to add this problem to a problem list, and allocate the 
		/// problem list if it doesnt exist.
		/// </summary>
		/// <param name="problemList">Problem list to be added to.</param>
		/// <param name="problem">Problem to add.</param>
		public static void Add(ref ProblemList problemList, Problem problem)
		{
			if (problem == null)
				return;

			if (problemList == null)
				problemList = new ProblemList();

			problemList.Add(problem);
		}

		#endregion
	}
}
