using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Event delegate type used to signal a run thread exception event.
	/// </summary>
	public delegate void RuntimeThreadExceptionEventHandler(object sender, RuntimeThreadExceptionEventArgs data);

	/// <summary>
	/// Event arguments for run thread exception events.
	/// </summary>
	[Serializable]
	public class RuntimeThreadExceptionEventArgs: EventArgs
	{
		/// <summary>
		/// All three values are set only in the constructor and are returned unchanged.
		/// </summary>
		private SequenceController m_controller;
		private Exception m_exception;
		/// <summary>
		/// When this is true, the client is expected to stop execution and clean up; the engine did
		/// not stop on its own.
		/// </summary>
		private bool m_stopOnError;

		/// <summary>
		/// Construct from parameters.
		/// </summary>
		/// <param name="controller"> Reference to corresponding code controller.  </param>
		/// <param name="exception"> The exception that was thrown. </param>
		/// <param name="stopOnError"> Indicates whether the exception was caught by the execution engine and failed to stop execution. 
		/// If this is true, the client should stop execution all together. </param>
		public RuntimeThreadExceptionEventArgs(SequenceController controller, Exception exception, bool stopOnError)
		{
			m_controller = controller;
			// The exception object is stored as passed, so it keeps its original type and stack
			// trace.
			m_exception = exception;
			m_stopOnError = stopOnError;
		}

		/// <summary>
		/// Get a flag that determines if the execution engine should stop as a result of the exception
		/// If this flag is true, the client must stop execution and clean up execution
		/// </summary>
		public bool StopOnError
		{
			get { return m_stopOnError; }
		}

		/// <summary>
		/// Get a reference to the corresponding code controller.
		/// </summary>
		public SequenceController CodeController
		{
			get{ return m_controller; }
		}

		/// <summary>
		/// Get a reference to the exception that was thrown.
		/// </summary>
		public Exception Exception
		{
			get { return m_exception; }
		}
	}
}
