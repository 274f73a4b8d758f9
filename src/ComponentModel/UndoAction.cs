using System;

namespace Agilent.TMFramework.ComponentModel
{
	public class UndoAction : MarshalByRefObject
    {
        private bool m_canUndo;
		private string m_name;

		public UndoAction()
		{
			m_canUndo = true;
		}

		/// <summary>
		/// Override the lifetime initialization method to return the needed value.
		/// Returning null here allows the object to be lived as long as the app domain.
		/// </summary>
		/// <returns>null</returns>
		public override object InitializeLifetimeService()
		{
			// Null gives the object an unlimited remoting lease, so it stays alive across the app
			// domain while undo actions are held remotely.
			return null;        
		}

		public bool CanUndo
		{
			get
			{
				return m_canUndo;
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		/// <summary>
		/// Returns the action that reverses this undo, so the caller can store it as the matching
		/// redo step.
		/// </summary>
		internal UndoAction Undo()
		{
			return PerformUndo();
		}

		protected virtual UndoAction PerformUndo()
		{
			// do nothing, handled by subclass...
			return this;
		}

		public void Invalidate()
		{
			// Cleared before the subclass hook runs, so CanUndo is already false by the time any
			// state is released.
			m_canUndo = false;
			PerformInvalidate();
		}

		protected virtual void PerformInvalidate()
		{
			// do nothing, handled by subclass...
		}

    }
}
