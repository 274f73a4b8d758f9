using System;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// Marks a method of the definition builders that may be called from a thread of the
	/// multithreaded apartment (a runtime or worker thread), not only from the user interface
	/// thread. It is a marker only: nothing here acts on it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public sealed class MtaThreadAttribute : Attribute
	{
		/// <summary>
		/// Creates the marker.
		/// </summary>
		public MtaThreadAttribute()
		{
		}
	}
}
