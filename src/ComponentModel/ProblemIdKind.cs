namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The kind of identifier used to locate a problem.
	/// </summary>
	public enum ProblemIdKind
	{
		/// <summary>
		/// No identifier.
		/// </summary>
		None,

		/// <summary>
		/// A collection.
		/// </summary>
		Collection,

		/// <summary>
		/// A property.
		/// </summary>
		Property,

		/// <summary>
		/// An index.
		/// </summary>
		Index
	}
}
