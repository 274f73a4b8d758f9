/*
 * Reverses one recorded insert, removal or replacement in a DefinitionCollectionBase, then flips
 * itself so the same object applies the opposite change next time. The collection's OnInsert,
 * OnRemove, OnSet and OnClear hooks create these actions; after Invalidate the cleared fields make
 * undo return null.
 */
using System.Runtime.CompilerServices;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Undoes additions, removals and replacements in a definition collection.
	/// </summary>
	public class CollectionUndoAction : UndoAction
	{
		public CollectionUndoAction(DefinitionCollectionBase collection, ChangeCode change,
			int index, object child, string name)
		{
			m_collection = collection;
			m_change = change;
			m_index = index;
			m_child = child;
			Name = name;
		}

		protected override UndoAction PerformUndo()
		{
			if((m_collection == null)
			  || (m_child == null)
			  || (m_index < 0)
			  || (m_change == ChangeCode.None))
			  return null;

			bool oldAllowUndo = m_collection.AllowUndo;
			// Turning AllowUndo off stops the reverse edit from registering a new action through
			// the collection's hooks; the previous setting is restored afterwards.
			m_collection.AllowUndo = false;

			if(m_change == ChangeCode.ChildAdd)
			{
				m_collection.RemoveAt(m_index);
				m_change = ChangeCode.ChildRemove;
			}
			else if(m_change == ChangeCode.ChildRemove)
			{
				m_collection.Insert(m_index, m_child);
				m_change = ChangeCode.ChildAdd;
			}
			else if(m_change == ChangeCode.ChildChange)
			{
				// Swaps the stored and current items, so a second undo puts the replaced item
				// back.
				object temp = m_collection[m_index];
				m_collection[m_index] = m_child;
				m_child = temp;
			}

			m_collection.AllowUndo = oldAllowUndo;

			// this UndoAction will now do the opposite
			return this;
		}

		protected override void PerformInvalidate()
		{
			m_collection = null;
			m_child = null;
			m_change = ChangeCode.None;
			m_index = -1;
		}


		#region Private Members

		private DefinitionCollectionBase m_collection;
		private ChangeCode m_change;
		private int m_index;
		private object m_child;
		#endregion
	}
}
