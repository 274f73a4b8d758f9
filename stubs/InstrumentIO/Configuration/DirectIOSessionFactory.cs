// Stand-in for the instrument I/O library's session configuration; sessions are opened by the
// DirectIO constructor.

namespace Agilent.TMFramework.InstrumentIO.Configuration
{
	/// <summary>
	/// The session configuration of <see cref="DirectIO"/>.
	/// </summary>
	public sealed class DirectIOSessionFactory
	{
		private DirectIOSessionFactory()
		{
		}
	}
}
