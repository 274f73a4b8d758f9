/*
 * Enumerates the token kinds for sequence expression text: identifiers, index, literals,
 * arithmetic, comparison and logical operators, parentheses, brackets and commas.
 */
namespace Agilent.TMFramework.Sequencing.Design
{
	internal enum TokenKind
	{
		/// <summary>
		/// Error is first, so it has the value zero and is what an unassigned TokenKind field
		/// holds.
		/// </summary>
		Error,

		Identifier,
		Index,
		NullKeyword,
		BooleanLiteral,
		RealLiteral,
		IntegerLiteral,
		StringLiteral,
		PlusOperator,
		MinusOperator,
		MultiplyOperator,
		DivideOperator,
		ModuloOperator,
		EqualOperator,
		NotEqualOperator,
		LessThanOperator,
		LessThanOrEqualOperator,
		GreaterThanOperator,
		GreaterThanOrEqualOperator,
		AndOperator,
		OrOperator,
		NotOperator,
		LeftParen,
		RightParen,
		LeftBracket,
		RightBracket,
		Comma,

		None
	}
}
