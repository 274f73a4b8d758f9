using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The possible operations that a client can request on the UndoStack.
	/// </summary>
	public enum UndoStackOperation
	{
		/// <summary>
		/// No operation required.
		/// </summary>
		None,
		/// <summary>
		/// Undo of one action.
		/// </summary>
		Undo,
		/// <summary>
		/// Redo of one action.
		/// </summary>
		Redo,
		/// <summary>
		/// Add a new action to the undo stack.  Invalidate the redo portion of the stack.
		/// </summary>
		NewUndoAction,
		/// <summary>
		/// New action added to the redo stack.
		/// </summary>
		NewRedoAction,
		/// <summary>
		/// Invalidate the undo and redo stack.
		/// </summary>
		InvalidateAll,
		/// <summary>
		/// Invalidate the undo stack.
		/// </summary>
		InvalidateUndoStack,
		/// <summary>
		/// Invalidate the undo stack starting with the referenced action.
		/// </summary>
		InvalidateUndoStackFromAction,
		/// <summary>
		/// Invalidate the redo stack.
		/// </summary>
		InvalidateRedoStack,
	}

	/// <summary>
	/// Event delegate type used to signal an undo stack change.
	/// </summary>
	public delegate void UndoStackChangeEventHandler(object sender, UndoStackChangeEventArgs e);

	/// <summary>
	/// Information about an undo stack change.
	/// </summary>
	[Serializable]
	public class UndoStackChangeEventArgs: EventArgs
	{
		/// <summary>
		/// All four values are set only in the constructor, so a handler sees the state as it was
		/// when the event was raised.
		/// </summary>
		private bool m_canUndo;
		private bool m_canRedo;
		/// <summary>
		/// Only NewUndoAction, InvalidateAll, InvalidateUndoStack, InvalidateRedoStack and
		/// InvalidateUndoStackFromAction change UndoManager's own checkpoint stacks.
		/// </summary>
		private UndoStackOperation m_changeOperation;
		/// <summary>
		/// Only InvalidateUndoStackFromAction uses this value in UndoManager; for other operations
		/// it may be null.
		/// </summary>
		private UndoAction m_affectedAction;

		/// <summary>
		/// Indicate whether undo is possible.
		/// </summary>
		public bool CanUndo
		{
			get { return m_canUndo; }
		}

		/// <summary>
		/// Indicate whether redo is possible.
		/// </summary>
		public bool CanRedo
		{
			get { return m_canRedo; }
		}

		/// <summary>
		/// The operation that was requested for the undo stack.
		/// </summary>
		public UndoStackOperation ChangeOperation
		{
			get { return m_changeOperation; }
		}

		/// <summary>
		/// The referenced action, if applicable.
		/// </summary>
		public UndoAction AffectedAction
		{
			get { return m_affectedAction; }
		}

		/// <summary>
		/// Construct event data from the given parameters.
		/// </summary>
		/// <param name="canUndo"> Indicate whether undo is possible.  </param>
		/// <param name="canRedo"> Indicate whether redo is possible.  </param>
		/// <param name="changeOperation"> The operation that was requested for the undo stack.  </param>
		/// <param name="affectedAction"> The referenced action, if applicable.  </param>
		public UndoStackChangeEventArgs(bool canUndo, bool canRedo, UndoStackOperation changeOperation, UndoAction affectedAction)
		{
			// CanUndo and CanRedo describe the action manager's stack after the change, and
			// UndoManager compares them with its last seen values to decide whether to raise
			// UndoStateChanged.
			m_canUndo = canUndo;
			m_canRedo = canRedo;
			m_changeOperation = changeOperation;
			m_affectedAction = affectedAction;
		}
	}
}
