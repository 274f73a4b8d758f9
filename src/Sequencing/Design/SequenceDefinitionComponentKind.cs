namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Names the <see cref="TextKind"/> of the value of a definition component by its role.
	/// </summary>
	public sealed class SequenceDefinitionComponentKind
	{
		/// <summary>
		/// A constant value: literal text converted to the value's type, as opposed to a reference
		/// to a variable.
		/// </summary>
		public const TextKind IsConstant = TextKind.StringLiteral;

		private SequenceDefinitionComponentKind()
		{
		}
	}
}
