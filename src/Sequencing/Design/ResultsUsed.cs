namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Flags whether the results come form the action, children, or neither.
	/// </summary>
	public enum ResultsUsed
	{
		/// <summary>
		/// The action has no "results" to report upward to a higher level in the sequence call hierarchy.
		/// </summary>
		Never,

		/// <summary>
		/// The action has "results" to report upward to a higher level in the sequence call hierarchy.
		/// </summary>
		Yes,

		/// <summary>
		/// This action does not have "results", but can report the "results" of any child actions.
		/// </summary>
		No,

		/// <summary>
		/// Ignore the "results" of the parent and just report the "results" of any child actions.
		/// </summary>
		ForChildren
	}
}
