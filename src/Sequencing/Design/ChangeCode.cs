namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The ChangeCode enum provides communication about specific change types.
	/// </summary>
	public enum ChangeCode
	{
		/// <summary>
		/// No change.
		/// </summary>
		None,

		/// <summary>
		/// A property has changed.
		/// </summary>
		PropertyChange,
 
		/// <summary>
		/// A child has changed.
		/// </summary>
		ChildChange,
	
		/// <summary>
		/// A child is being added.
		/// </summary>
		ChildAdd,

		/// <summary>
		/// A child is being removed.
		/// </summary>
		ChildRemove
	}
}
