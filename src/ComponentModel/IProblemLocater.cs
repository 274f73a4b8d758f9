namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The interface is required for ComponentModel objects to interact with clients appropriately.
	/// </summary>
	public interface IProblemLocater
	{
		/// <summary>
		/// Provide a ProblemLocation that is conceptually equivalent in the client's namespace.
		/// </summary>
		/// <param name="location"> A problem location not necessarily in the client's namespace. </param>
		/// <returns> Valid ProblemLocation for client, or null. </returns>
		ProblemLocation Locate(ProblemLocation location);
	}
}
