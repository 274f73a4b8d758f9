using System;
using System.Collections;
using System.Diagnostics;

namespace Agilent.TMFramework.ComponentModel
{
  /// <summary>
  /// Class used to keep track of user actions.
  /// </summary>
  public class UndoActionManager : MarshalByRefObject
  {
    // m_undoStack holds the list of actions that can be undone.
    private Stack m_undoStack = new Stack();

    // m_redoStack holds the list of actions that can be redone.
    private Stack m_redoStack = new Stack();

    //
    // m_onDeckCheckpointAction holds a checkpoint action that we don't actually
    // record unless the action is accompanied with undo that isn't a
    // nop.
    //
    private UndoAction m_onDeckCheckpointAction;

    // If we're undoing or redoing an action, we don't want to record the operation
    // in the undo stack (we don't want to undo the undo...for example!).  This boolean
    // is set to false to prevent recording of undo operations.  It is typically set
    // to true in your 'Undo()' and 'Redo()' methods when users of your class
    // is calling the public 'Undo()' and 'Redo()' method.
    private bool m_allowUndoActionRegistration = true;

    public UndoActionManager()
    {
    }

		// Override the method to keep this class alive for
	  // all time.
		public override Object InitializeLifetimeService()
		{
			// A null lease makes this remoted object live for as long as its application domain.
			return null;
		}

    /// <summary>
    /// Gets or sets whether or not undo actions can be registered with the
    /// undo action manager.
    /// </summary>
    /// <remarks>
    /// This is used to prevent undoing of operations required by interface
    /// components like splitter move operations.  They need to keep their
    /// sizes in tact whether or not its an undo of a control.
    /// </remarks>
    public bool AllowUndoActionRegistration
    {
      get
      {
        return m_allowUndoActionRegistration;
      }
      set
      {
        m_allowUndoActionRegistration = value;
      }
    }

    /// <summary>
    /// Registers the action with the undo stack.
    /// </summary>
    /// <param name="action">The action that can be undone / redone.</param>
    /// <returns>
    /// An <see cref="UndoCheckpoint"/> for the action registered.
    /// </returns>
    /// <remarks>
    /// This method is called by UI components in the framework to record a user
    /// action that can be undone.
    /// 
    /// Based on your UI requirements, the client asking your UI component to
    /// do the action will want to undo multiple actions at a time.  Use the
    /// returned checkpoint to keep track of all of your required undo
    /// and redo actions.
    /// </remarks>
    public UndoCheckpoint RegisterUndoAction(UndoAction action)
    {
      if (!m_allowUndoActionRegistration)
        Debug.WriteLine("Warning!  Not allowing an action to be registered for undo: " + 
                        (action == null ? "Null" : action.Name));

      // A disabled registration, a null action or an action that cannot undo returns null, and a
      // non-null refused action is invalidated.
      if (m_allowUndoActionRegistration  &&  (action != null)  &&  action.CanUndo)
      {
        //
        // See if we had a checkpoint that we want to record along with the
        // action the caller wants to record.
        //
        if (m_onDeckCheckpointAction != null)
        {
          // We always want to record the onDeck checkpoint since its tied to
          // the action the user wants to do.
          m_undoStack.Push(m_onDeckCheckpointAction);

          m_onDeckCheckpointAction = null;
        }

        // Now that we're tracking a new undoable operation, we don't want there
        // to be any chace for a redo to occur.
        InvalidateRedoStack();

        // Save this action
        m_undoStack.Push(action);
        RaiseUndoStackChangeEvent(UndoStackOperation.NewUndoAction, action);
        return new UndoCheckpoint(action);
      }
      else
      {
        if (action != null)
          action.Invalidate();

        // Return null since there is no undo!
        return null;
      }
    }

    /// <summary>
    /// Register the current point in time as an undo checkpoint.
    /// </summary>
    /// <param name="name">The name of the checkpoint.</param>
    /// <returns>
    /// An <see cref="UndoCheckpoint"/> for the action registered.
    /// </returns>
    /// <remarks>
    /// This method is called by UI components in the framework.  It is used to
    /// create a checkpoint in the history of our undo/redo stack.  It is very handy to
    /// have a way to undo/redo many different operations with a single call to
    /// undo/redo.
    /// </remarks>
    public UndoCheckpoint RegisterCheckpoint(string name)
    {
      UndoAction checkpointAction = new UndoAction();

      checkpointAction.Name = name;

      return this.RegisterUndoAction(checkpointAction);
    }


    /// <summary>
    /// Register a checkpoint action thats on deck until another undo operation is
    /// recorded.
    /// </summary>
    /// <param name="action">The anction to on deck.</param>
    /// <returns>The checkpoint representing the existance of the on deck action.</returns>
    public UndoCheckpoint RegisterOnDeckCheckpointAction(UndoAction action)
    {
        // Replaces any checkpoint already waiting; nothing is pushed until an undoable action is
        // registered.
        m_onDeckCheckpointAction = action;
        return new UndoCheckpoint(action);
    }

    /// <summary>
    /// Returns whether an on deck checkpoint has been registered.
    /// </summary>
    public bool HaveOnDeckCheckpointAction()
    {
        return (m_onDeckCheckpointAction != null);
    }

    /// <summary>
    /// Clears any on deck checkpoint action.
    /// </summary>
    public void ClearOnDeckCheckpointAction()
    {
        m_onDeckCheckpointAction = null;
    }

    // A helper method to quick walk the undo stack and invalidate
    // every item.
    private void InvalidateUndoStack()
    {
      // Actions are invalidated top first while being popped, so none stay reachable from the
      // stack.
      while (m_undoStack.Count > 0)
      {
        UndoAction action = (UndoAction)m_undoStack.Pop();
        action.Invalidate();
      }
    }

    /// <summary>
    /// Removes the undo actions in the redo stack.
    /// </summary>
    /// <remarks>
    /// This method is called by UI components in the framework when they need
    /// to prevent redone because an undoable event can longer occur.
    /// </remarks>
    public void InvalidateRedoStack()
    {
      while (m_redoStack.Count > 0)
      {
        //
        // Tell nodes they can no longer be undone themselves.  This is
        // essential for managing object memory when node objects cleanup
        // sub components when dispose is called.
        //
        UndoAction action = (UndoAction)m_redoStack.Pop();
        action.Invalidate();
      }

      RaiseUndoStackChangeEvent(UndoStackOperation.InvalidateRedoStack, 
                                null);
    }

    /// <summary>
    /// Clears the undo and redo stacks.
    /// </summary>
    /// <remarks>
    /// This method is called by UI components in the framework when they need
    /// to prevent undo and redo because the user has done something that makes
    /// undoing impossible.
    /// 
    /// For example, some UI components select nodes in the underlying objects.
    /// Whenever the user selects a different node in the tree stating the
    /// project is dirty would be confusing to users so you might clear the
    /// undo and redo stack.
    /// </remarks>
    public void Invalidate()
    {
      InvalidateUndoStack();

      InvalidateRedoStack();

      RaiseUndoStackChangeEvent(UndoStackOperation.InvalidateAll, null);
    }

    /// <summary>
    /// Clears the stack by undoing and redoing the stack until the specified
    /// action.
    /// </summary>
    /// <remarks>
    /// This method is called by UI components in the framework when they need
    /// to prevent undo ONLY up to the specified undo or redo action.  This
    /// doesn't ever include the specified action.
    /// </remarks>
    public void Invalidate(UndoAction action)
    {
      // Pops and invalidates down to and including the given action; if it is not on the stack the
      // whole undo stack is emptied.
      while (m_undoStack.Count > 0)
      {
        //
        // Tell nodes they can no longer be undone themselves.  This is
        // essential for managing object memory when node objects cleanup
        // sub components when dispose is called.
        //
        UndoAction invalidateAction = (UndoAction)m_undoStack.Pop();
        invalidateAction.Invalidate();

        if (invalidateAction == action)
          break;
      }
      
      //
      // Invalidate the redo stack since you can't redo
      // anything now that the state of the object has changed.
      //
      InvalidateRedoStack();

      RaiseUndoStackChangeEvent(UndoStackOperation.InvalidateUndoStackFromAction, 
                                action);
    }

    // Private method to undo a checkpoint.
    private void Undo(UndoAction action)
    {
      if (action != null)
      {
        // Undo returns the opposite action, which goes on the redo stack.
        UndoAction redoAction = action.Undo();
        //
        // Some actions don't have an opposite, such as a non-action
        // that may only cache a snapshot of state.
        //
        if (redoAction == null)
          return;
	
        m_redoStack.Push(redoAction);
      }
    }

    /// <summary>
    /// Undoes some number of actions stored in the undo stack until the
    /// checkpoint action has been undone.
    /// </summary>
    /// <param name="checkpoint">
    /// A <see cref="UndoCheckpoint"/> the client received as a reurn value from
    /// an operation that wanted an undo action.
    /// </param>
    /// <remarks>
    /// This method is called by UI components and tools in the framework when they need
    /// to undo some number of actions that have already been done in the past.  Use
    /// the 'UndoActionName' property with this method.  The checkpoint value needs
    /// to be the checkpoint given back to the object requesting the undo action.
    /// For example, a node object supports an undoAction that needs to be undone.  The
    /// return value of asking the node to 'Undoable' would return an 
    /// 'UndoCheckpoint' which you need to then later check 'UndoActionName' to
    /// see what's being undone.
    /// </remarks>
    public void Undo(UndoCheckpoint checkpoint)
    {
      if ((checkpoint == null)  ||  (checkpoint.Action == null))
        return;

      // A checkpoint whose action has already left the undo stack throws instead of emptying the
      // stack.
      if (!m_undoStack.Contains(checkpoint.Action))
        throw new ArgumentException(Agilent.TMFramework.Sequencing.Design.SR.GetString("UndoActionNotFound", checkpoint.Name));

      bool allowUndoAction = m_allowUndoActionRegistration;

      try
      {
        // Actions performed while undoing must not register new undo entries, so registration is
        // off and restored in finally.
        m_allowUndoActionRegistration = false;

        // Add a checkpoint to keep track of every action we're about
        // to undo in case the client comes back and asks to redo.
        m_redoStack.Push(new CheckpointBookendAction(checkpoint));

        UndoAction action = null;

        while (m_undoStack.Count > 0)
        {
            action = (UndoAction)m_undoStack.Pop();
            if (action == checkpoint.Action)
                break;
            Undo(action);
        }

        if (action == checkpoint.Action)
        {
            Undo(action);
            // The new checkpoint is the action from the top of
            // the redo stack
            checkpoint.Action = (UndoAction)m_redoStack.Peek();
        }

        RaiseUndoStackChangeEvent(UndoStackOperation.Undo, checkpoint.Action);
      }
      catch
      {
        // A failure partway leaves both stacks in an unknown state, so both are cleared before
        // rethrowing.
        Invalidate();
        throw;
      }
      finally
      {
        m_allowUndoActionRegistration = allowUndoAction;
      }
    }
    
    /// <summary>
    /// Undoes the top action of the undo stack.
    /// </summary>
    public void Undo()
    {
      // Unlike Undo(checkpoint), this does not turn registration off or push a bookend.
      if (m_undoStack.Count == 0)
        return;

      UndoAction action = (UndoAction)m_undoStack.Pop();
      Undo(action);

      RaiseUndoStackChangeEvent(UndoStackOperation.Undo, action);
    }

    /// <summary>
    /// Determines whether the specified action is at the top of the undo stack.
    /// </summary>
    /// <param name="action">
    /// The action being tested.
    /// </param>
    /// <returns>
    /// Returns true if the specified action is at the top of the undo stack.
    /// False otherwise.
    /// </returns>
    public bool IsUndoStackTop(UndoAction action)
    {
      if (m_undoStack.Count == 0)
        return false;

      return (m_undoStack.Peek() == action);
    }

    // Private method to redo a action.
    private void Redo(UndoAction action)
    {
      if (action != null)
      {
        // Redo also calls Undo on the stored action: a redo entry is itself the opposite of an
        // undone action, so undoing it reapplies the original.
        UndoAction undoAction = action.Undo();
        //
        // Some actions don't have an opposite, such as a non-action
        // that may only cache a snapshot of state.
        //
        if (undoAction == null)
          return;

        m_undoStack.Push(undoAction);
      }
    }

    /// <summary>
    /// Redoes some number of actions stored in the redo stack past the
    /// checkpoint action that's specified.
    /// </summary>
    /// <param name="checkpoint">
    /// A <see cref="UndoCheckpoint"/> the client received as a reurn value from
    /// an operation that wanted an undo action.
    /// </param>
    /// <remarks>
    /// This method is called by UI components in the framework when they need
    /// to redo some number of actions that have already been done in the past.  Use
    /// the 'RedoActionName' property with this method.  The checkpoint value needs
    /// to be the checkpoint given back to the object requesting the undo/redo action.
    /// For example, a node object supports an undoAction that needs to be redone.  The
    /// return value of asking the node for 'Undoable' action would return an 
    /// 'UndoCheckpoint' which you need to then later check 'RedoActionName' to
    /// see what's being redone.
    /// </remarks>
    public void Redo(UndoCheckpoint checkpoint)
    {
      if ((checkpoint == null)  ||  (checkpoint.Action == null))
        return;

      bool allowUndoAction = m_allowUndoActionRegistration;

      try
      {
        m_allowUndoActionRegistration = false;

        //
        // This is tricky, because the actions may not be at the top
        // of the stack.  We'll redo the stack until we find a checkpoint
        // that matches the one passed in.
        //

        UndoAction matchedAction = null;
        while (m_redoStack.Count > 0)
        {
          UndoAction action = (UndoAction) m_redoStack.Pop();
          // Bookends of other checkpoints are popped and thrown away; the loop stops at this
          // checkpoint's bookend or when the redo stack is empty.
          if (action is CheckpointBookendAction)
          {
            //
            // Checkpoints are always tracked with an UndoCheckpoint in the
            // undo/redo stack.
            //
            CheckpointBookendAction checkpointAction = (CheckpointBookendAction)action;

            if (checkpointAction.Checkpoint != checkpoint)
              continue;
            
            //
            // Undo the action that matched the checkpoint, if any.
            //
            if (matchedAction != null)
              matchedAction.Undo();

            break;
          }
          else
          {
            Redo(action);

            //
            // we've successfully completed the operation.
            //
            if (action == checkpoint.Action)
            {
              matchedAction = action;
              // The new checkpoint is the action from the top of
              // the undo stack
              checkpoint.Action = (UndoAction)m_undoStack.Peek();
            }
          }
        }
        
        RaiseUndoStackChangeEvent(UndoStackOperation.Redo, checkpoint.Action);
      }
      catch
      {
        Invalidate();
        throw;
      }
      finally
      {
        m_allowUndoActionRegistration = allowUndoAction;
      }
    }

    /// <summary>
    /// Redoes the top action of the redo stack.
    /// </summary>
    public void Redo()
    {
      if (m_redoStack.Count == 0)
        return;

      UndoAction action = (UndoAction)m_redoStack.Pop();
      Redo(action);

      RaiseUndoStackChangeEvent(UndoStackOperation.Redo, action);
    }

    /// <summary>
    /// Gets a value indicating whether there are Undo actions in the undo stack.
    /// </summary>
    /// <value>
    /// True if we can undo, false otherwise.
    /// </value>
    /// <remarks>
    /// The client uses this property to see if undo actions are available.
    /// </remarks>
    public bool CanUndo
    {
      get
      {
        if (m_undoStack.Count == 0)
          return false;

        UndoAction action = (UndoAction)m_undoStack.Peek();

        // Only the top action is checked, not the rest of the stack.
        return action.CanUndo;
      }
    }

    /// <summary>
    /// Gets a value indicating whether there are Redo actions in the Redo stack.
    /// </summary>
    /// <value>
    /// True if we can redo, false otherwise.
    /// </value>
    /// <remarks>
    /// The client uses this property to see if Redo actions are available.
    /// </remarks>
    public bool CanRedo
    {
      get
      {
        if (m_redoStack.Count == 0)
          return false;

        UndoAction action = (UndoAction)m_redoStack.Peek();

        // Redo entries are run through Undo, so their CanUndo tells whether redo is possible.
        return action.CanUndo;
      }
    }

    /// <summary>
    /// Gets a value indicating whether there are Undo actions in the undo stack
    /// associated with the given checkpoint.
    /// </summary>
    /// <param name="checkpoint">The checkpoint to determine whether we can undo with the
    /// given checkpoint.</param>
    /// <returns>True if we can undo, false otherwise.</returns>
    /// <remarks>
    /// The client uses this method to determine if there are undo actions available for
    /// a given transaction based on the value checkpoint.
    /// 
    /// </remarks>
    public bool CanUndoCheckpoint(UndoCheckpoint checkpoint)
    {
      if ((checkpoint == null)  ||  (checkpoint.Action == null))
        return false;

      if (!m_undoStack.Contains(checkpoint.Action))
        return false;

      return checkpoint.Action.CanUndo;
    }

    /// <summary>
    /// Gets a value indicating whether there are Redo actions in the undo stack
    /// associated with the given checkpoint.
    /// </summary>
    /// <param name="checkpoint">The checkpoint to determine whether we can Redo with the
    /// given checkpoint.</param>
    /// <returns>True if we can redo, false otherwise.</returns>
    /// <remarks>
    /// The client uses this method to determine if there are redo actions available for
    /// a given transaction based on the value checkpoint.
    /// 
    /// </remarks>
    public bool CanRedoCheckpoint(UndoCheckpoint checkpoint)
    {
      return RedoStackContains(checkpoint);            
    }

    /// <summary>
    /// Determines whether the redo stack contains the checkpoint bookend action
    /// associated with the checkpoint.
    /// </summary>
    /// <param name="checkpoint">
    /// The checkpoint.
    /// </param>
    /// <returns>
    /// Return true if the redo stack contains the checkpoint bookend action 
    /// associated with the checkpoint.  False otherwise.
    /// </returns>
    private bool RedoStackContains(UndoCheckpoint checkpoint)
    {
      foreach (object action in m_redoStack)
      {
        CheckpointBookendAction bookend = action as CheckpointBookendAction;
        // Matches by the checkpoint object itself, since bookends keep the instance passed to
        // Undo(checkpoint).
        if ((bookend != null)  &&  (bookend.Checkpoint == checkpoint))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Gets a value indicating the name of the Undo Action.
    /// </summary>
    /// <value>
    /// A string <see cref="System.String.Empty"/> if there are no undo actions available,
    /// otherwise a readable string representing the name of the top undo action.
    /// </value>
    /// <remarks>
    /// The client uses this property to get a name for the Undo text.  For example, you
    /// click a delete subroutine.  When you did this, you added a subroutine thats the
    /// top item in the undo stack.  This property would then be set to 'Delete Subroutine'
    /// after you added the delete action to the undo stack.
    /// </remarks>
    public string UndoActionName
    {
      get
      {
        if (m_undoStack.Count == 0)
          return String.Empty;

        UndoAction action = (UndoAction)m_undoStack.Peek();

        return String.Format("Undo {0}",action.Name);
      }
    }

    /// <summary>
    /// Gets a value indicating the name of the Redo Action.
    /// </summary>
    /// <value>
    /// A string <see cref="System.String.Empty"/> if there are no redo actions available,
    /// otherwise a readable string representing the name of the top redo action.
    /// </value>
    public string RedoActionName
    {
      get
      {
        if (m_redoStack.Count == 0)
          return String.Empty;

        UndoAction action = (UndoAction)m_redoStack.Peek();

        return String.Format("Redo {0}",action.Name);
      }
    }


    // Undo stack change event
    private UndoStackChangeEventHandler m_undoStackChanged;

    /// <summary>
    /// Event fired when the undo stack is modified
    /// </summary>
    public event UndoStackChangeEventHandler UndoStackChanged
    {
        add
        {
            m_undoStackChanged += value;
        }
        remove
        {
            m_undoStackChanged -= value;
        }
    }

    /// <summary>
    /// Raise the undo stack change notification
    /// </summary>
    private void RaiseUndoStackChangeEvent(UndoStackOperation changeOperation, 
                                           UndoAction affectedAction)
    {
      // CanUndo and CanRedo are read after the change, so handlers get the new state.
      if (m_undoStackChanged != null)
        m_undoStackChanged(this,
                           new UndoStackChangeEventArgs(this.CanUndo,
                                                        this.CanRedo,
                                                        changeOperation,
                                                        affectedAction));
    }

    /// <summary>
    /// Gets a read only representation of the current undo and redo stack
    /// contents.
    /// </summary>
    public string StackContents
    {
      get
      {
        string result = "UndoActionStack: \r\n";
        // Stack enumeration runs top first, so the most recent action is listed first.
        foreach (object undoNode in m_undoStack)
        {
          UndoAction action = (UndoAction)undoNode;
          result += string.Format("  '{0}': '{1}'\r\n", 
                                  action.GetType().Name, 
                                  action.Name);
        }
      
        result += "RedoActionStack: \r\n";
        foreach (object redoNode in m_redoStack)
        {
          UndoAction action = (UndoAction)redoNode;
          result += string.Format("  '{0}': '{1}'\r\n", 
                                  action.GetType().Name, 
                                  action.Name);
        }
      
        result += "ActionStackEnd";
        return result;
      }
    }

  }
}
