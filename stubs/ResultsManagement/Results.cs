// Stand-in for the results-management library: where results are published and who receives them.
using System;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// The results of this application domain: the listeners that receive them, the units they
	/// may be reported in, and the call that publishes one.
	/// </summary>
	public sealed class Results
	{
		private static readonly ResultsListenerCollection s_listeners = new ResultsListenerCollection();
		private static readonly UnitCollection s_units = new UnitCollection();

		private Results()
		{
		}

		/// <summary>
		/// The listeners that receive every published result.
		/// </summary>
		public static ResultsListenerCollection Listeners
		{
			get { return s_listeners; }
		}

		/// <summary>
		/// The units a value may be reported in.
		/// </summary>
		public static UnitCollection Units
		{
			get { return s_units; }
		}

		/// <summary>
		/// Publishes a result: every listener in <see cref="Listeners"/> receives it, in the order
		/// they were added, on the calling thread.
		/// </summary>
		/// <param name="result">The result.</param>
		public static void Publish(Result result)
		{
			foreach (ResultsListener listener in s_listeners.ToArray())
			{
				listener.ResultPublished(result);
			}
		}
	}
}
