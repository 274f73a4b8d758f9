using System;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// Information about a change of state of a child of a <see cref="TmExecutable"/>: which child,
	/// the state it left and the state it entered.
	/// </summary>
	[Serializable]
	public class TmExecutableChildStateChangeEventArgs : TmExecutableStateChangeEventArgs
	{
		private ITmExecutable m_childObject;

		/// <summary>
		/// Construct from the child and its change of state.
		/// </summary>
		/// <param name="childObject">The child whose state changed.</param>
		/// <param name="previousState">The state that the child left.</param>
		/// <param name="state">The state that the child entered.</param>
		public TmExecutableChildStateChangeEventArgs(ITmExecutable childObject, TmExecutableState previousState, TmExecutableState state)
			: base((int) previousState, (int) state)
		{
			m_childObject = childObject;
		}

		/// <summary>
		/// The child whose state changed.
		/// </summary>
		public ITmExecutable ChildObject
		{
			get { return m_childObject; }
		}
	}
}
