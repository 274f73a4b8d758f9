using System;
using System.Collections;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// The items of one item list of a <see cref="FlowControl"/>, in the order they run.
	/// </summary>
	public class SequenceItemCollection : CollectionBase
	{
		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public SequenceItemCollection()
		{
		}

		/// <summary>
		/// Gets or sets the item at an index.
		/// </summary>
		public SequenceItem this[int index]
		{
			get { return (SequenceItem) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds an item at the end.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <returns>The index of the added item.</returns>
		public int Add(SequenceItem item)
		{
			return List.Add(item);
		}
	}
}
