// Stand-in for the instrument I/O library's session configuration: it opens echo sessions by name.
using System;

namespace Agilent.TMFramework.InstrumentIO.Configuration
{
	/// <summary>
	/// Opens <see cref="DirectIO"/> sessions by instrument name.
	/// </summary>
	public sealed class DirectIOSessionFactory
	{
		private DirectIOSessionFactory()
		{
		}

		/// <summary>
		/// Opens a session with the instrument of the given name.
		/// </summary>
		/// <param name="sessionName">The name (address or alias) of the instrument.</param>
		/// <returns>The open session.</returns>
		public static DirectIO CreateSession(string sessionName)
		{
			return new DirectIO(sessionName);
		}
	}
}
