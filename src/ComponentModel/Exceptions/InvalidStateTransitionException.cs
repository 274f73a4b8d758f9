using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.ComponentModel.Exceptions
{
	/// <summary>
	/// Thrown when a <see cref="TmExecutable"/> is asked for a change of state that its current
	/// state does not allow (for example Stop while it is not running).
	/// </summary>
	[Serializable]
	public class InvalidStateTransitionException : InvalidOperationException
	{
		/// <summary>
		/// Construct for a refused change from one state to another.
		/// </summary>
		/// <param name="currentState">The state the executable is in.</param>
		/// <param name="requestedState">The state that was asked for.</param>
		public InvalidStateTransitionException(TmExecutableState currentState, TmExecutableState requestedState)
			: base("Cannot change from state " + currentState.ToString() + " to state " + requestedState.ToString() + ".")
		{
		}

		/// <summary>
		/// Construct from serialized data.
		/// </summary>
		protected InvalidStateTransitionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
