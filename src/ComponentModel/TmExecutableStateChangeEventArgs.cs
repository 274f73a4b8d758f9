using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Information about a change of state of a <see cref="TmExecutable"/>.
	/// </summary>
	[Serializable]
	public class TmExecutableStateChangeEventArgs : EventArgs
	{
		private TmExecutableState m_previousState;
		private TmExecutableState m_state;

		/// <summary>
		/// Construct from the state left and the state entered.
		/// </summary>
		/// <param name="previousState">The state that the executable left (a <see cref="TmExecutableState"/> value).</param>
		/// <param name="state">The state that the executable entered (a <see cref="TmExecutableState"/> value).</param>
		public TmExecutableStateChangeEventArgs(int previousState, int state)
		{
			m_previousState = (TmExecutableState) previousState;
			m_state = (TmExecutableState) state;
		}

		/// <summary>
		/// The state that the executable entered.
		/// </summary>
		public TmExecutableState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// The state that the executable left.
		/// </summary>
		public TmExecutableState PreviousState
		{
			get { return m_previousState; }
		}
	}
}
