namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Different kinds of flow control action definitions.
	/// </summary>
	public enum FlowControlUse
	{
		/// <summary>
		/// Standard.
		/// </summary>
		Standard,

		/// <summary>
		/// Inline.
		/// </summary>
		Inline,

		/// <summary>
		/// Shared.
		/// </summary>
		Shared,

		/// <summary>
		/// External.
		/// </summary>
		External
	}
}
