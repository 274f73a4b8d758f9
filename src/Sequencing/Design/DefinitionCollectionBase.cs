using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using Agilent.TMFramework.Sequencing;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The catch-all class to hold onto various collections
	/// </summary>
	[Serializable]
	public class DefinitionCollectionBase : CollectionBase
	{
		/// <summary>
		/// Inserts adds an object (value) to the collection
		/// This is useful for calling from specialized subclasses of CollectionBase
		/// that are not exposing List.Insert and instead hiding it behind Add functions.
		/// This for cases where List.Add(value) is inappropriate.
		/// It is internal so that the undo support can use it.
		/// </summary>
		/// <param name="index">the index into the collection</param>
		/// <param name="value">the object to insert</param>
		internal void Insert(int index, object value)
		{
			// Goes through List so the OnInsert and OnInsertComplete hooks run.
			// CollectionUndoAction uses this to put a removed child back at its old index.
			List.Insert(index, value);
		}

		/// <summary>
		/// Indexes the collection.
		/// </summary>
		internal object this[int index]
		{
			get
			{
				// Reads and writes go through List, so a write runs OnSet and OnSetComplete.
				// CollectionUndoAction uses this to swap a replaced child back in.
				return List[index];
			}
			set
			{
				List[index] = value;
			}
		}


        [Browsable(false)]
        public NamedDefinition Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                // Children inserted later take this parent in OnInsertComplete. Setting it here
                // updates the ones already held, so every NamedDefinition child keeps the
                // collection's parent.
                m_parent = value;

                // tell the children about this as well...
                foreach(object obj in List)
                {
                    NamedDefinition child = obj as NamedDefinition;
                    if(child != null)
                        child.Parent = value;
                }
            }
        }

        internal bool AllowUndo
		{
			get
			{
				// While false, the collection hooks register no undo actions. CollectionUndoAction
				// clears this during its own edits so that an undo is not recorded as a new
				// action.
				return m_allowUndo;
			}
			set
			{
				m_allowUndo = value;
			}
		}

		/// <summary>
		/// Locates a definition with a matching name.  THe name is case sensitive
		/// </summary>
		/// <param name="itemName">the full name of the object</param>
		/// <returns></returns>
        public NamedDefinition Find(string itemName)
        {
            // Returns the first match in list order when names repeat. Elements that are not
            // NamedDefinition are skipped, and null comes back when nothing matches.
            foreach(object obj in List)
            {
                NamedDefinition child = obj as NamedDefinition;
                if(child != null && child.Name == itemName)
                    return child;
            }

            return null;
        }

		/// <summary>
        /// <para>
        /// Is this collection equal to the one passed in?  Both collections actually have to be of the same Type.
        /// 
        /// Also Note: When comparing each element in the collection for equality, we use the Equals method
        /// on the elements themselves, unless a given element is NULL, in which case we use == to compare
        /// for equality.
        /// </para>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // small optimization
            if(obj != null && obj.GetType() != this.GetType())
                return false;

            // The type check above means a non-null obj here is always this exact type, so coll is
            // null only when obj is null.
            DefinitionCollectionBase coll = obj as DefinitionCollectionBase;

            if(coll != null)
            {
                if(coll.Count != this.Count)
                    return false;

                for(int i = 0; i < Count; i++)
                {
                    object o1 = List[i];
                    object o2 = coll[i];

                    // A null element equals only a null element at the same index. Other elements
                    // compare with their own Equals.
                    if(o1 != null)
                    {
                        if(o1.Equals(o2) == false)
                            return false;
                    }
                    else if(o2 != null)
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                // Reached only when obj is null, so this returns false.
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Computes the hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash code stays reference based while Equals compares contents. Two equal
            // collections can therefore hash differently.
            return base.GetHashCode ();
        }

        
        /// <summary>
		/// This is called when an item is inserted
		/// </summary>
		/// <param name="index">the insertion index (index >= 0)</param>
		/// <param name="value">the object</param>
		protected override void OnInsert(int index, object value)
		{
			if(AllowUndo)
			{
				// This runs before the insert, so the action records the index the item will
				// occupy. Undo removes at that same index.
				UndoActionManager.RegisterUndoAction(new CollectionUndoAction(this, ChangeCode.ChildAdd,
					index, value, ItemName(value)));
			}
		}

		/// <summary>
		/// Called after an item is inserted
		/// </summary>
		/// <param name="index">the insertion index (index >= 0)</param>
		/// <param name="value">the object</param>
		protected override void OnInsertComplete(int index, object value)
		{
			if(value is NamedDefinition)
			{
				NamedDefinition child = value as NamedDefinition;
				// Only NamedDefinition items get a parent, a change subscription and an event. A
				// plain Definition added here is never subscribed, although OnRemoveComplete and
				// OnSetComplete still unsubscribe it.
				child.Parent = Parent;

				RegisterForChildChanges(child);

				RaiseDefinitionChangeEvent(ChangeCode.ChildAdd, (Definition)value);
			}
		}

		/// <summary>
		/// Called before an item is removed
		/// </summary>
		/// <param name="index">the insertion index (index >= 0)</param>
		/// <param name="value">the object</param>
		protected override void OnRemove(int index, object value)
		{
			if(AllowUndo)
			{
				// Records the index the item is being removed from, so undo can reinsert it in the
				// same place.
				UndoActionManager.RegisterUndoAction(new CollectionUndoAction(this, ChangeCode.ChildRemove,
					index, value, ItemName(value)));
			}
		}

		/// <summary>
		/// Called after an item is removed
		/// </summary>
		/// <param name="index">the insertion index (index >= 0)</param>
		/// <param name="value">the object</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			if(value is Definition)
			{
				UnregisterForChildChanges((Definition)value);
				RaiseDefinitionChangeEvent(ChangeCode.ChildRemove, (Definition)value);
			}
		}

		/// <summary>
		/// Called before an item is replaced
		/// </summary>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			// The old value is stored so undo can swap it back. Assigning the same reference
			// records nothing.
			if(AllowUndo && oldValue != newValue)
			{
				UndoActionManager.RegisterUndoAction(new CollectionUndoAction(this, ChangeCode.ChildChange,
					index, oldValue, ItemName(oldValue)));
			}
		}

		/// <summary>
		/// Called after an item is replaced
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			if(oldValue != newValue)
			{
				if(oldValue is Definition)
				{
					UnregisterForChildChanges((Definition)oldValue);
				}

				if(newValue is Definition)
				{
					RegisterForChildChanges((Definition)newValue);
					// No event is raised when the new value is not a Definition, even though the
					// old one has been unsubscribed.
					RaiseDefinitionChangeEvent(ChangeCode.ChildChange, (Definition)newValue);
				}
			}
		}

		/// <summary>
		/// Called Before the collection is cleared
		/// </summary>
		protected override void OnClear()
		{
			if(AllowUndo)
			{
				// Each removal is recorded at index 0. Undoing them in reverse order, last first,
				// inserts each at the front and so rebuilds the original order.
				for(int i=0; i < List.Count; i++)
				{
					object oldValue = List[i];

					UndoActionManager.RegisterUndoAction(new CollectionUndoAction(this, ChangeCode.ChildRemove,
						0, oldValue, ItemName(oldValue)));

					// Unsubscribing and per-item events happen only when undo is allowed. With
					// undo off, a clear leaves the children's handlers attached and only the
					// single event from OnClearComplete is raised.
					if(oldValue is Definition)
					{
						UnregisterForChildChanges((Definition)oldValue);
						RaiseDefinitionChangeEvent(ChangeCode.ChildRemove, (Definition)oldValue);
					}
				}
			}
		}

		/// <summary>
		/// Called after the collection has been cleared
		/// </summary>
		protected override void OnClearComplete()
		{
			// A null child in the event means the whole collection was cleared.
			RaiseDefinitionChangeEvent(ChangeCode.ChildRemove, null);
		}

		/// <summary>
		/// Called when a value is set
		/// </summary>
		/// <param name="value">the value</param>
		protected override void OnValidate(object value)
		{
		}

		protected virtual string ItemName(object item)
		{
			if(item is NamedDefinition)
				return ((NamedDefinition)item).Name;
            else if (item is PropertyDefinition)
                return ((PropertyDefinition)item).Name;

			// Items that are neither NamedDefinition nor PropertyDefinition, including null, get
			// an empty undo name.
			return string.Empty;
		}

		public Agilent.TMFramework.ComponentModel.UndoActionManager UndoActionManager
		{
			get
			{
				SequenceDefinitionBuilder builder = null;
				
				if(Parent != null)
					builder = Parent.Builder;

				// When a root sequence is reachable, its manager is used so all collections share
				// one undo history. A manager kept for this collection alone is invalidated so
				// none of its actions can be undone afterwards.
				if((builder != null) && (builder.GetRootSequenceDefinition() != null))
				{
					SequenceDefinition rootSeq = builder.GetRootSequenceDefinition();

					if((m_undoActionManager != null) && (m_undoActionManager != rootSeq.UndoActionManager))
					{
						m_undoActionManager.Invalidate();

						// this one is sure to be orphaned now: remove its reference
						m_undoActionManager = null;						
					}

					return rootSeq.UndoActionManager;
				}
				else
				{
					// Without a root sequence, a private manager is created the first time it is
					// needed.
					if(m_undoActionManager == null)
						m_undoActionManager = new Agilent.TMFramework.ComponentModel.UndoActionManager();

					return m_undoActionManager;
				}
			}
			set
			{
				SequenceDefinitionBuilder builder = null;

				if(Parent != null)
					builder = Parent.Builder;

				// The value is stored only while no root sequence is reachable. Otherwise the
				// root's manager always wins and the assignment is ignored.
				if((builder == null) || (builder.GetRootSequenceDefinition() == null))
				{
					if((value != m_undoActionManager) && (m_undoActionManager != null))
					{
						m_undoActionManager.Invalidate();
					}

					m_undoActionManager = value;
				}
			}
		}

        private NamedDefinition m_parent;

        private Agilent.TMFramework.ComponentModel.UndoActionManager m_undoActionManager;

        private bool m_allowUndo = true;

        #region Change Notifcation handling
        
        private event DefinitionChangeEventHandler m_definitionChanged;

        public event DefinitionChangeEventHandler DefinitionChanged
        {
            add
            {
                m_definitionChanged += value;
            }
            remove
            {
                m_definitionChanged -= value;
            }
        }

        /// <summary>
        /// Handles change notifications happening to children
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void ChildChanged(object sender, DefinitionChangeEventArgs data)
        {
           if(m_definitionChanged != null)
           {
              // A child's property change is passed on as a child change of this collection. Other
              // codes pass through unchanged, with this collection as the sender.
              ChangeCode code = data.ChangeCode;
              if(code == ChangeCode.PropertyChange)
                 code = ChangeCode.ChildChange;

              m_definitionChanged(this, new DefinitionChangeEventArgs(data.DefinitionChanged, code));
           }
        }

        /// <summary>
        /// Part of the Repeater pattern.  Registers for events from a child definition
        /// </summary>
        /// <param name="child"></param>
        private void RegisterForChildChanges(Definition child)
        {
            // A new delegate for the same method compares equal, so the -= in
            // UnregisterForChildChanges removes one matching subscription.
            child.DefinitionChanged += new DefinitionChangeEventHandler(ChildChanged);
        }

        /// <summary>
        /// Part of the Repeater pattern.  Unregisters for events from a child definition
        /// </summary>
        /// <param name="child"></param>
        private void UnregisterForChildChanges(Definition child)
        {
            child.DefinitionChanged -= new DefinitionChangeEventHandler(ChildChanged);
        }

        private void RaiseDefinitionChangeEvent(ChangeCode code, Definition child)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null call.
            DefinitionChangeEventHandler del = m_definitionChanged;
            if(del != null)
            {
                del(this, new DefinitionChangeEventArgs(child, code));
            }            
        }
        #endregion
    }
}
