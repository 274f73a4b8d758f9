namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The severity of a problem.
	/// </summary>
	public enum ProblemSeverity
	{
		/// <summary>
		/// Information only.
		/// </summary>
		Info,

		/// <summary>
		/// A warning.
		/// </summary>
		Warning,

		/// <summary>
		/// An error.
		/// </summary>
		Error
	}
}
