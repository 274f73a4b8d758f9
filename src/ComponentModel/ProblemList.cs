using System;
using System.Collections;
using System.Text;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A list of <see cref="Problem"/> objects, as returned by <see cref="IValidatable.Validate"/>.
	/// </summary>
	public class ProblemList : MarshalByRefObject, IEnumerable
	{
		#region private data

		private ArrayList m_problems = new ArrayList();

		#endregion

		#region public properties

		/// <summary>
		/// The number of problems in the list.
		/// </summary>
		public int Count
		{
			get { return m_problems.Count; }
		}

		#endregion

		#region public methods

		/// <summary>
		/// Adds a problem to the list.
		/// </summary>
		/// <param name="problem">The problem to add.</param>
		public void Add(Problem problem)
		{
			m_problems.Add(problem);
		}

		/// <summary>
		/// Enumerates the problems of the list.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_problems.GetEnumerator();
		}

		/// <summary>
		/// Renders the problems, one after the other.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			foreach (Problem problem in m_problems)
			{
				text.Append(problem.ToString());
				text.Append("\r\n");
			}
			return text.ToString();
		}

		/// <summary>
		/// Adds the problems of src to dst, with each location prefixed by the property that holds them.
		/// </summary>
		/// <param name="dst">The list to add to; created when null.</param>
		/// <param name="src">The problems to add; nothing is done when null.</param>
		/// <param name="propertyName">The property that holds src's object; null adds no prefix.</param>
		public static void Merge(ref ProblemList dst, ProblemList src, string propertyName)
		{
			if (src == null)
				return;

			foreach (Problem problem in src)
			{
				if (propertyName != null)
				{
					ProblemLocation location = new ProblemLocation(propertyName, ProblemIdKind.Property);
					location.Next = problem.ProblemLocation;
					problem.ProblemLocation = location;
				}
				Problem.Add(ref dst, problem);
			}
		}

		/// <summary>
		/// Adds the problems of src to dst, with each location prefixed by collectionName[index].
		/// </summary>
		/// <param name="dst">The list to add to; created when null.</param>
		/// <param name="src">The problems to add; nothing is done when null.</param>
		/// <param name="collectionName">The collection that holds src's object.</param>
		/// <param name="index">The index of src's object in the collection.</param>
		public static void Merge(ref ProblemList dst, ProblemList src, string collectionName, int index)
		{
			if (src == null)
				return;

			foreach (Problem problem in src)
			{
				ProblemLocation location = new ProblemLocation(collectionName, ProblemIdKind.Collection);
				location.Next = new ProblemLocation(index.ToString(), ProblemIdKind.Index);
				location.Next.Next = problem.ProblemLocation;
				problem.ProblemLocation = location;
				Problem.Add(ref dst, problem);
			}
		}

		#endregion
	}
}
