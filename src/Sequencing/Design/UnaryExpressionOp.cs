namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The operator to use with a unary expression.
	/// </summary>
	public enum UnaryExpressionOp
	{
		/// <summary>
		/// No operator.
		/// </summary>
		NA,
		/// <summary>
		/// Minus symbol.
		/// </summary>
		Minus,
		/// <summary>
		/// Not.
		/// </summary>
		Not = 100
	}
}
