using System.Xml.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The TextKind enumeration specifies an approach for data generation in a GeneratableText.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/TMFramework/Sequence/2006")]
	public enum TextKind
	{
		/// <summary>
		/// A literal null value (not yet set).
		/// </summary>
		NullValue,

		/// <summary>
		/// A literal string value.
		/// </summary>
		StringLiteral,

		/// <summary>
		/// A literal byte array value (a BLOB).
		/// </summary>
		ByteLiteral,

		/// <summary>
		/// A literal instance descriptor generating an object based on a TypeIdName and a DataItemList.
		/// </summary>
		InstanceDesc,

		/// <summary>
		/// A reference passed in.
		/// </summary>
		Reference,

		/// <summary>
		/// An expression value, generated at runtime by evaluation of an Expression.
		/// </summary>
		Expression,

		/// <summary>
		/// An expression value, generated at runtime by XML deserialization based on the InstanceDescriptor.
		/// </summary>
		XMLSerial,

		/// <summary>
		/// An expression value, generated at runtime by binary deserialization based on the InstanceDescriptor.
		/// </summary>
		BinarySerial
	}
}
