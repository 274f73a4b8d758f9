#region Using directives
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
#endregion

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The Access enumeration designates the level of encapsulation for a DataItem.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/TMFramework/Sequence/2006")]
	public enum Access
	{
		/// <summary>
		/// Private
		/// </summary>
		Private,

		/// <summary>
		/// Public
		/// </summary>
		Public
	}
}
