using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Keeps its own stacks of checkpoints above the action manager, so a single Undo or Redo moves
	/// a whole group of actions back to a checkpoint.
	/// </summary>
	public class UndoManager : MarshalByRefObject
	{
		private UndoActionManager m_undoActionManager;
		private Stack m_undoStack = new Stack();
		private Stack m_redoStack = new Stack();
		/// <summary>
		/// Stays pending until the action manager reports NewUndoAction, and only then becomes a
		/// real undo checkpoint.
		/// </summary>
		private UndoCheckpoint m_onDeckCheckpoint;
		/// <summary>
		/// Last CanUndo and CanRedo reported by the action manager, kept so that UndoStateChanged
		/// is raised only when one of them changes.
		/// </summary>
		private bool m_undoActionStackCanUndo;
		private bool m_redoActionStackCanRedo;
		private UndoStateChangeEventHandler UndoStateChangedEvent;

		#region Public properties

		/// <summary>
		/// Get the undo/redo action manager used by the undo manager.
		/// </summary>
		public UndoActionManager UndoActionManager
		{
			get { return m_undoActionManager; }
		}

		/// <summary>
		/// Override InitializeLifetimeService to return null to get an infinite lease.
		/// </summary>
		/// <returns>Always returns null, for infinite lifetime.</returns>
		public override object InitializeLifetimeService()
		{	// Sealed app domains unload all objects in them on appdomain unload, even ones referenced by other AppDomains.
			return null;
		}
		#endregion

		#region Public detail
		public UndoManager()
		{
			m_undoActionManager = new UndoActionManager();
			// Without this subscription the checkpoint stacks would never hear about invalidations
			// or new actions.
			m_undoActionManager.UndoStackChanged += new UndoStackChangeEventHandler(UndoActionStackChangeEventHandler);
		}

		/// <summary> Creates a UndoManager for a given UndoActionManager object. This
		// allows a manager to manage a given action manager.  This constructor 
		// is provided for situations that involve serialization / remoting. </summary>
		/// <param name="undoActionManager">  The action manager on which the undo manager will operate. </param>
		/// <seealso cref="UndoActionManager"/>
		public UndoManager( UndoActionManager undoActionManager )
		{
			m_undoActionManager = undoActionManager;
			
			if ( m_undoActionManager == null )
			{	// If the client gave us a null manager, create a new one as needed.
				m_undoActionManager = new UndoActionManager();
			}

			// Need to track the undo actions related to this wrapped manager.
			m_undoActionManager.UndoStackChanged += new UndoStackChangeEventHandler(UndoActionStackChangeEventHandler);
		}
 
		/// <summary> Register undo action to be used as the on-deck checkpoint, which passes through
		//  without incrementing the checkpoint count, unless a new action comes in. </summary>
		/// <seealso cref="ClearOnDeckCheckpointUndoAction"/>.
		public void RegisterOnDeckCheckpointUndoAction( UndoAction checkpointAction )
		{
			if ( checkpointAction == null )
			{	
				// A null action leaves any earlier on-deck checkpoint in place.
				return;
			}

			m_onDeckCheckpoint = this.m_undoActionManager.RegisterOnDeckCheckpointAction( checkpointAction );
		}

		
		/// <summary> Clears a registered on-deck checkpoint undo action. </summary>
		public void ClearOnDeckCheckpointUndoAction()
		{
			this.m_undoActionManager.ClearOnDeckCheckpointAction();
			this.m_onDeckCheckpoint = null;
		}

		/// <summary> Undo. </summary>
		public void Undo()
		{
			if ( m_undoStack.Count == 0 )
			{	// If there are no available items on the undo stack, return.
				return;
			}

			// The checkpoint moves to the redo stack, so Undo followed by Redo restores both
			// stacks to the same order.
			UndoCheckpoint undoCheckpoint = (UndoCheckpoint) this.m_undoStack.Pop();
			m_undoActionManager.Undo( undoCheckpoint );
			m_redoStack.Push( undoCheckpoint );
		}

		/// <summary> Redo. </summary>
		public void Redo()
		{
			if ( m_redoStack.Count == 0 )
			{	// If there are no available items on the redo stack, return.
				return;
			}

			// This mirrors Undo; the checkpoint goes back onto the undo stack.
			UndoCheckpoint redoCheckpount = (UndoCheckpoint) this.m_redoStack.Pop();
			m_undoActionManager.Redo( redoCheckpount );
			m_undoStack.Push( redoCheckpount );
		}

		/// <summary> Indicate whether an undo operation can be performed.  </summary>
		public bool CanUndo
		{
			get 
			{
                // Checking for an empty stack first avoids calling into the action manager, and
                // Peek on an empty Stack would throw.
                if (m_undoStack.Count == 0)
                {   // Undo not possible when undostack is empty
                    return false;
                }

				// Passing in the checkpoint prevents infinite recursion since undoActionManager asks us if we can undo and the undo manager asks
				// undoActionManager to undo checkpoints.  To avoid this, we tell undoActionManager which checkpoint is at the end of the undo stack
				UndoCheckpoint checkpointValue = (UndoCheckpoint) m_undoStack.Peek();
				return m_undoActionManager.CanUndoCheckpoint( checkpointValue ); 
			}
		}

		/// <summary>
		/// Indicate whether a redo operation can be performed.
		/// </summary>
		public bool CanRedo
		{
			get 
			{
                if (m_redoStack.Count == 0)
                {   // Redo not possible when redostack is empty
                    // NOTE:  This is done to eliminate re-entrancy problems.
                    // If the redo stack is empty, there is nothing to redo so return false
                    return false;
                }

				// Passing in the checkpoint prevents infinite recursion since undoActionManager asks us if we can redo and the undo manager asks
				// undoActionManager to redo checkpoints.  To avoid this, we tell undoActionManager which checkpoint is at the end of the redo stack
                UndoCheckpoint redoCheckpoint = (UndoCheckpoint)this.m_redoStack.Peek();
				return m_undoActionManager.CanRedoCheckpoint( redoCheckpoint );
			}
		}

		/// <summary>  Return the name of the top undo operation.</summary>
		public string UndoActionName
		{
			get
			{
				if ( m_undoStack.Count == 0 )
				{
					return String.Empty;
				}
				else
				{
                    // The name comes from the checkpoint's action, so an invalidated checkpoint
                    // gives an empty name.
                    UndoCheckpoint undoCheckpoint = (UndoCheckpoint) m_undoStack.Peek();
					return undoCheckpoint.Name;
				}
			}
		}

		/// <summary>  Return the name of the top redo operation.</summary>
		public string RedoActionName
		{
			get
			{
				if ( m_redoStack.Count == 0 )
				{
					return String.Empty;
				}
				else
				{
					UndoCheckpoint redoCheckpoint = (UndoCheckpoint) m_redoStack.Peek();
					return redoCheckpoint.Name;
				}
			}
		}

		/// <summary> Invalidates the undo portion of the UndoStack.  All outstanding UndoCheckpoints
		// are invalidated.  </summary>
		public void InvalidateUndoStack()
		{	
			// Mark all undo checkpoints as invalid.
			while ( this.m_undoStack.Count > 0 )
			{	
				// Each checkpoint is invalidated as it is popped, so any client still holding one
				// sees it as invalid.
				UndoCheckpoint checkpoint = (UndoCheckpoint) m_undoStack.Pop();
				checkpoint.Invalidate();
			}
			// The action manager is told only when it reports CanUndo, which avoids raising
			// another stack change event when there is nothing to clear.
			if(m_undoActionManager.CanUndo)
				m_undoActionManager.Invalidate();
		}
 
		/// <summary> Invalidates the redo portion of the UndoStack. All outstanding UndoCheckpoints
		// are invalidated. </summary>
		public void InvalidateRedoStack()
		{	// Mark all outstanding checkpoints as invalid.
            while (this.m_redoStack.Count > 0)
            {
                UndoCheckpoint checkpoint = (UndoCheckpoint)this.m_redoStack.Pop();
                checkpoint.Invalidate();
            }
			if(m_undoActionManager.CanRedo)
                m_undoActionManager.InvalidateRedoStack();
		}

		/// <summary> Performs a complete invalidate.  This invalidates both the undo and redo
		//  stack.  All outstanding UndoCheckpoints will be marked as such. </summary>
		public void Invalidate()
		{
			// The redo stack is cleared before the undo stack.
			InvalidateRedoStack();
			InvalidateUndoStack();
		}

		/// <summary>
		/// Invalidate the undo stack from the given action.
		/// </summary>
		/// <param name="action">  The action from which to begin invalidating undo actions.  </param>
		private void Invalidate(UndoAction action)
		{
			// Stack enumeration runs from top to bottom, so this finds the topmost checkpoint for
			// the action.
			UndoCheckpoint checkpoint = null;

			// Find the checkpoint that refers to the given action.
			foreach( UndoCheckpoint value in this.m_undoStack)
			{
				if(value.Action == action)
				{
					checkpoint = value;
					break;
				}
			}

			if( checkpoint != null)
			{
				UndoCheckpoint checkedValue;
				// Checkpoints are popped from the top down to and including the matching one;
				// those deeper in the stack are kept. If no checkpoint matches, nothing is
				// removed.
				while( this.m_undoStack.Count > 0 )
				{
					checkedValue = (UndoCheckpoint) m_undoStack.Pop();
					checkedValue.Invalidate();
					if( checkedValue == checkpoint)
					{
						break;
					}
				}
			}
		}
		#endregion


		#region Event Handlers

		/// <summary> Event handler for the undo manager's contained action manager undo stack
		//  change events.</summary>
		public void UndoActionStackChangeEventHandler( object sender, UndoStackChangeEventArgs e )
		{
			// The on-deck checkpoint is pushed before the invalidation checks below, so a single
			// event can both create a checkpoint and act on it.
			if ( e.ChangeOperation == UndoStackOperation.NewUndoAction && m_onDeckCheckpoint != null )
			{	// If the checkpoint action is renewed, create a checkpoint before adding the given action.
				m_undoStack.Push( m_onDeckCheckpoint );
				m_onDeckCheckpoint = null;
			}
			// The Count check is made after the push above, so an on-deck checkpoint that was just
			// added is counted.
			if ( m_undoStack.Count > 0 || e.ChangeOperation == UndoStackOperation.InvalidateAll )
			{	// Handle the various invalidate operations.
				if ( e.ChangeOperation == UndoStackOperation.InvalidateAll || e.ChangeOperation == UndoStackOperation.InvalidateUndoStack )
					this.Invalidate();
			}
			if ( e.ChangeOperation == UndoStackOperation.InvalidateRedoStack && m_redoStack.Count > 0 )
			{
				this.InvalidateRedoStack();
			}
			if ( e.ChangeOperation == UndoStackOperation.InvalidateUndoStackFromAction )
			{
				Invalidate( e.AffectedAction );
			}
			if( UndoStateChangedEvent != null )
			{	// Send out state change events as necessary.
				// Only changes in either flag are reported; repeated identical states raise no
				// event.
				if ( m_undoActionStackCanUndo != e.CanUndo || m_redoActionStackCanRedo != e.CanRedo )
				{	// Clients usually verify state with the appropriate boolean check (e.g., CanUndo, CanRedo)
					UndoStateChangedEvent( this, new UndoStateChangeEventArgs( e.CanUndo, e.CanRedo ) );
				}
			}
			// The cached values are updated even when nobody is subscribed, so the first
			// subscriber is not sent a stale change.
			m_undoActionStackCanUndo = e.CanUndo;
			m_redoActionStackCanRedo = e.CanRedo;
		}
		#endregion

		#region Events
		/// <summary> Event sent when the undo or redo stack changes state.  Clients use this
		//  event to dynamically enable / disable undo / redo buttons, etc.</summary>
		public event UndoStateChangeEventHandler UndoStateChanged
		{
			// Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
			// calls do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { UndoStateChangedEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { UndoStateChangedEvent -= value; }
		}
		#endregion

		/// <summary>
		/// Get a detailed list of the undo and redo stack contents.
		/// </summary>
		public string StackContents
		{
			get
			{
				string value = "UndoStack: \r\n";

				foreach(object obj in this.m_undoStack)
				{
					UndoCheckpoint checkpoint = (UndoCheckpoint) obj;
					// This dereferences Action, so the text is built from live checkpoints; an
					// invalidated checkpoint here would throw.
					value += String.Format("  '{0}': Action '{1}': '{2}'\r\n", checkpoint.Name, checkpoint.Action.GetType().Name, checkpoint.Action.Name);
				}

				value += "RedoStack: \r\n";
				foreach(object obj in this.m_redoStack)
				{
					UndoCheckpoint checkpoint = (UndoCheckpoint) obj;
					value += String.Format("  '{0}': Action '{1}': '{2}'\r\n", checkpoint.Name, checkpoint.Action.GetType().Name, checkpoint.Action.Name);
				}
				
				value += this.m_undoActionManager.StackContents;

				return value;
			}
		}

	}
}
