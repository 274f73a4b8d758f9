using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.ComponentModel.Exceptions
{
	/// <summary>
	/// Thrown in the running code of a <see cref="TmExecutable"/> when an abort was requested; the
	/// run then ends in the Terminated state. Also thrown by Abort when the executable was already
	/// aborted.
	/// </summary>
	[Serializable]
	public class AbortedException : ApplicationException
	{
		/// <summary>
		/// Construct with the default message.
		/// </summary>
		public AbortedException()
			: base("The execution was aborted.")
		{
		}

		/// <summary>
		/// Construct from serialized data.
		/// </summary>
		protected AbortedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
