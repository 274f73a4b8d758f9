using System;
using System.ComponentModel;
using System.Threading;
using Agilent.TMFramework.ComponentModel.Exceptions;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// A try..catch: runs the item list "Try"; when an item of it throws or fails (outcome Fail or
	/// Error), the rest of "Try" is skipped and the item list "Catch" runs. A thrown exception is
	/// kept in <see cref="CaughtException"/> and does not leave the flow control. A stop or an
	/// abort is not caught.
	/// </summary>
	public class TryCatchFlowControl : FlowControl
	{
		private const string s_tryName = "Try";
		private const string s_catchName = "Catch";

		private Exception m_caughtException;

		/// <summary>
		/// Creates the try..catch.
		/// </summary>
		public TryCatchFlowControl()
		{
		}

		/// <summary>
		/// Creates the try..catch and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the try..catch joins.</param>
		public TryCatchFlowControl(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// The names of the item lists of a try..catch: "Try", then "Catch".
		/// </summary>
		public static string[] FlowControlItemListNames
		{
			get { return new string[] { s_tryName, s_catchName }; }
		}

		/// <summary>
		/// The exception thrown by an item of "Try" in the last run; null when none was.
		/// </summary>
		[Browsable(false)]
		public Exception CaughtException
		{
			get { return m_caughtException; }
		}

		/// <summary>
		/// Builds the summary shown for an item that calls a try..catch.
		/// </summary>
		/// <param name="flowName">The name of the try..catch called.</param>
		/// <param name="properties">The overrides of the call; may be null.</param>
		/// <returns>The summary text.</returns>
		public static new string CallSummary(string flowName, PropertyDescriptorCollection properties)
		{
			return "Try..Catch " + FlowControl.CallSummary(flowName, properties);
		}

		/// <summary>
		/// Runs "Try", and "Catch" when an item of "Try" threw or failed.
		/// </summary>
		protected override void UserRun()
		{
			m_caughtException = null;

			bool passed;
			try
			{
				passed = RunItems(s_tryName, true);
			}
			catch (StoppedException)
			{
				throw;
			}
			catch (AbortedException)
			{
				throw;
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception exception)
			{
				m_caughtException = exception;
				passed = false;
			}

			if (!passed)
				RunItems(s_catchName, false);
		}
	}
}
