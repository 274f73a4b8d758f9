using System.Xml.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The output level for a flow control action.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/TMFramework/Sequence/2006")]
	public enum OutputLevel
	{
		/// <summary>
		/// No output.
		/// </summary>
		None,

		/// <summary>
		/// Errors only.
		/// </summary>
		Errors,

		/// <summary>
		/// Failures and Errors.
		/// </summary>
		FailuresAndErrors,

		/// <summary>
		/// All.
		/// </summary>
		All
	}
}
