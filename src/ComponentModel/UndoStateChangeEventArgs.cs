using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Event delegate type used to signal an undo-redo state change.
	/// </summary>
	public delegate void UndoStateChangeEventHandler(object sender, UndoStateChangeEventArgs e);

	/// <summary>
	/// Information about an undo-redo state change.
	/// </summary>
	[Serializable]
	public class UndoStateChangeEventArgs: EventArgs
	{
		/// <summary>
		/// Both values are fixed at construction and match what the action manager reported in its
		/// change event.
		/// </summary>
		private bool m_canUndo;
		private bool m_canRedo;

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
		/// Construct from an undo-redo state change event.
		/// </summary>
		public UndoStateChangeEventArgs(bool canUndo, bool canRedo)
		{
			m_canUndo = canUndo;
			m_canRedo = canRedo;
		}
	}
}
