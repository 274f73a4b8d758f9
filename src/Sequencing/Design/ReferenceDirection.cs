namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Direction of a parameter reference.
	/// </summary>
	public enum ReferenceDirection
	{
		/// <summary>
		/// Passed in.
		/// </summary>
		In,

		/// <summary>
		/// Passed out.
		/// </summary>
		Out,

		/// <summary>
		/// Passed in and out..
		/// </summary>
		InOut
	}
}
