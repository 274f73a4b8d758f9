using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A secondary undo action associated with a user visible undo action, whose only role is to
	/// provide bookend checkpoint information, and which is not visible or manipulatable.
	/// </summary>
	internal class CheckpointBookendAction : UndoAction
	{
		/// <summary>
		/// The checkpoint is fixed at construction, so this action always reports the same bookend
		/// for as long as it lives.
		/// </summary>
		private UndoCheckpoint m_checkpoint;

		internal CheckpointBookendAction(UndoCheckpoint checkpoint) 
		{
			if (checkpoint == null)
			{	// parameter is required
				throw new ArgumentNullException("checkpoint");
			}

			m_checkpoint = checkpoint;
			// The name is copied once here, so it does not follow the checkpoint's Name if the
			// checkpoint is later invalidated.
			Name = checkpoint.Name;
		}

		#region Internal Properties

		internal UndoCheckpoint Checkpoint 
		{
			get { return m_checkpoint; }
		}	
		#endregion
	}
}
