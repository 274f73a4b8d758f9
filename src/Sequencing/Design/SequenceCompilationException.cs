using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The exception thrown when a sequence, or information about loading it, is asked for in a
	/// state that cannot provide it.
	/// </summary>
	[Serializable]
	public class SequenceCompilationException : Exception
	{
		/// <summary>
		/// Creates the exception with the given message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SequenceCompilationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Recreates the exception from serialized data, as when it crosses an application domain.
		/// </summary>
		protected SequenceCompilationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
