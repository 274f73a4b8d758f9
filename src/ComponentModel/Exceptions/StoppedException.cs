using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.ComponentModel.Exceptions
{
	/// <summary>
	/// Thrown in the running code of a <see cref="TmExecutable"/> when a stop was requested; the
	/// run then ends in the Stopped state. Also thrown by Abort when the executable had already
	/// stopped.
	/// </summary>
	[Serializable]
	public class StoppedException : ApplicationException
	{
		/// <summary>
		/// Construct with the default message.
		/// </summary>
		public StoppedException()
			: base("The execution was stopped.")
		{
		}

		/// <summary>
		/// Construct from serialized data.
		/// </summary>
		protected StoppedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
