// Stand-in for the results-management library: the receiver of published results.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// Receives every result published while it is in <see cref="Results.Listeners"/>. Derive
	/// from it and override <see cref="ResultPublished"/>.
	/// </summary>
	/// <remarks>
	/// A listener is marshalled by reference, so one created in the host's application domain
	/// receives results published in another.
	/// </remarks>
	public abstract class ResultsListener : MarshalByRefObject
	{
		private string m_name;

		/// <summary>
		/// Construct a listener.
		/// </summary>
		/// <param name="name">The name the listener is known by in <see cref="Results.Listeners"/>.</param>
		protected ResultsListener(string name)
		{
			m_name = name;
		}

		/// <summary>
		/// The name the listener is known by in <see cref="Results.Listeners"/>.
		/// </summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>
		/// Called, on the publishing thread, for each result published.
		/// </summary>
		/// <param name="result">The published result.</param>
		public abstract void ResultPublished(Result result);

		/// <summary>
		/// Lets the listener live as long as the application domain that publishes to it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
