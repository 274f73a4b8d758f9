using System;
using System.Xml.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Comparison operator used by flow control definitions.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/TMFramework/Sequence/2006")]
	public enum CompareOp
	{
		/// <summary>
		/// No comparison operator.
		/// </summary>
		NA,

		/// <summary>
		/// Greater than or equal ">=".
		/// </summary>
		GE,

		/// <summary>
		/// Greater than ">".
		/// </summary>
		GT,

		/// <summary>
		/// Less than or equal "<=".
		/// </summary>
		LE,

		/// <summary>
		/// Less than "<".
		/// </summary>
		LT,

		/// <summary>
		/// Equal "==".
		/// </summary>
		EQ,

		/// <summary>
		/// Not equal "!=".
		/// </summary>
		NEQ
	}
}
