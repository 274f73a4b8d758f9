using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A framework component: it has a locator (its path in the results) and can be cleared.
	/// </summary>
	public interface ITmComponent
	{
		/// <summary>
		/// The path that identifies this component in the results.
		/// </summary>
		string Locator
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the component to its initial state.
		/// </summary>
		void Clear();
	}
}
