namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Binary expression operator.
	/// </summary>
	public enum BinaryExpressionOp
	{
		/// <summary>
		/// No operator.
		/// </summary>
		NA,
		/// <summary>
		/// Minus '-'.
		/// </summary>
		Minus,
		/// <summary>
		/// Plus '+'.
		/// </summary>
		Plus,
		/// <summary>
		/// Multiply '*'.
		/// </summary>
		Multiply,
		/// <summary>
		/// Divide '/'.
		/// </summary>
		Divide,
		/// <summary>
		/// Modulo '%'.
		/// </summary>
		Modulo,
		/// <summary>
		/// Index '[]'.
		/// </summary>
		Index,
		/// <summary>
		/// And '&&'.
		/// </summary>
		And = 100,
		/// <summary>
		/// Or '||'.
		/// </summary>
		Or,
		/// <summary>
		/// Exclusive Or.
		/// </summary>
		Xor
	}
}
