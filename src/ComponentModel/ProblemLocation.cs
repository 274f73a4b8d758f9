using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Describes a whle, a collection, an index, or a property.
	/// </summary>
	public class ProblemLocation : MarshalByRefObject
	{
		#region private construction

		private string m_id;
		private ProblemIdKind m_kind;
		
		/// <summary>
		/// Construct a ProblemLocation.
		/// </summary>
		/// <param name="locationId">Property name, collection name or index.</param>
		/// <param name="locationIdKind">Identifies the kind of value in locationId.</param>
		public ProblemLocation(string locationId, ProblemIdKind locationIdKind)
		{
			m_id = locationId;
			m_kind = locationIdKind;
		}

		#endregion

		#region public methods

		/// <summary>
		/// Renders this problem as a string.  Useful for debug output.
		/// </summary>
		/// <returns>String rendering of this problem</returns>
		public override string ToString()
		{
			string stringId = string.Empty;
			if (Next != null)
			{
				stringId = Next.ToString();
			}

			switch(Kind)
			{
				case ProblemIdKind.Property:
					if (stringId.Length > 0)
					{
						stringId = Id + "." + stringId;
					}
					else
					{
						stringId = Id;
					}
					break;

				case ProblemIdKind.Collection:
					if (stringId.Length > 0)
					{
						// The next node is expected to be an index, so no separator goes between
						// the collection name and its "[...]".
						stringId = Id + stringId;
					}
					else
					{
						// A collection at the end of the chain renders with empty brackets, as in
						// "Items[]".
						stringId = Id + "[]";
					}
					break;

				case ProblemIdKind.Index:
					if (stringId.Length > 0)
					{
						stringId = "[" + Id + "]." + stringId;
					}
					else
					{
						stringId = "[" + Id + "]";
					}
					break;

				// A None node adds nothing of its own and passes the tail text through unchanged.
				case ProblemIdKind.None:
					break;
			}
			
			return stringId;
		}

		#endregion

		#region public properties

		/// <summary>
		/// The id is a property name, a collection name, or an index.
		/// </summary>
		public string Id
		{
			get { return m_id; }
		}

		/// <summary>
		/// Indicates whether the locationId refers to a property, a collection, or an index.
		/// </summary>
		public ProblemIdKind Kind
		{
			get	{ return m_kind; }
		}

		/// <summary>
		/// This provides a link back to the parent Problem object in which 
		/// this problem location is contained.
		/// </summary>
		public Problem Problem
		{
			get	{ return m_problem; }
			set	{ m_problem = value; }
		}
		private Problem m_problem;

		/// <summary>
		/// Next links the problem locations together, starting with
		/// the root object's property id.
		/// </summary>
		public ProblemLocation Next
		{
			get { return m_next; }
			set	{ m_next = value; }
		}
		private ProblemLocation m_next;

		#endregion

	}
}
