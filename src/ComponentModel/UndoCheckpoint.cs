using System;
using System.Diagnostics;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary> A snapshot of the undo/redo stack. The checkpoint may become invalid as
	// the stack changes. </summary>
	public class UndoCheckpoint: MarshalByRefObject
	{
		/// <summary>
		/// A null action marks the checkpoint as invalid; Name then returns an empty string rather
		/// than throwing.
		/// </summary>
		private UndoAction m_action;

		/// <summary> Construct a checkpoint for the given action. This action has no
		// ability to undo or redo an operation. </summary>
		public UndoCheckpoint(UndoAction action) 
		{
			// A null action is accepted and gives a checkpoint that is already invalid.
			m_action = action;
		}
 
		/// <summary>
		/// Override InitializeLifetimeService to return null to get an infinite lease.
		/// </summary>
		/// <returns>Always returns null, for infinite lifetime.</returns>
		public override object InitializeLifetimeService()
		{	// Sealed app domains unload all objects in them on appdomain unload, even ones referenced by other AppDomains.
			// A null lease keeps the remoted checkpoint alive for as long as a client in another
			// AppDomain holds it.
			return null;
		}

		#region Internal detail

		/// <summary> Get or set the action associated with this checkpoint. Once the action
		//  is no longer current (anymore), this actionwill return null. </summary>			
		internal UndoAction Action
		{
			get	{ return m_action; }
			set	{ m_action = value; }
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Get the name of this checkpoint, which is also the name of the top of the stack action
		/// at the time the checkpoint was created.
		/// </summary>
		public string Name
		{
			[DebuggerStepThrough()]
			get 
			{
				if (m_action != null)
				{
					return m_action.Name;
				}
				else
				{
					return String.Empty;
				}
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Invalidate this checkpoint.
		/// </summary>
		[DebuggerStepThrough()]
		public void Invalidate()
		{
			// Invalidation cannot be reversed, because nothing here sets the action back except
			// the internal Action setter.
			m_action = null;
		}
		#endregion
	}
}
