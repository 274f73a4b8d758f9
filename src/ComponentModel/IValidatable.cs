namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The interface is required for ComponentModel objects to interact with clients appropriately.
	/// </summary>
	public interface IValidatable
	{
		/// <summary>
		/// Validate the object, recursively navigating down as required.
		/// </summary>
		ProblemList Validate(); // exceptions do not signal validation failures!
	}
}
