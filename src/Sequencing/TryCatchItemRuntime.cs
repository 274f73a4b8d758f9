using System;
using System.Text;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// The item that runs a <see cref="TryCatchFlowControl"/>. It runs like any flow control item;
	/// its text tells the state and outcome of the last run and the exception caught, which the
	/// details editor of the step shows.
	/// </summary>
	public class TryCatchItemRuntime : FlowControlItemRuntime
	{
		/// <summary>
		/// Creates the item.
		/// </summary>
		public TryCatchItemRuntime()
		{
		}

		/// <summary>
		/// The state and outcome of the last run, and the exception caught in it.
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			TryCatchFlowControl flowControl = RunObject as TryCatchFlowControl;

			// Without a verdict of its own the item shows that of its flow control.
			Outcome outcome = ItemOutcome;
			if (outcome == Outcome.Unspecified && flowControl != null)
				outcome = flowControl.Outcome;

			text.Append("State = ");
			text.Append(State.ToString());
			text.Append("\r\nOutcome = ");
			text.Append(outcome.ToString());
			text.Append("\r\nCaught exception = ");

			Exception exception = (flowControl != null) ? flowControl.CaughtException : null;
			if (exception == null)
			{
				text.Append("<none>");
			}
			else
			{
				// An exception from a called method arrives wrapped; its cause is what tells.
				while (exception.InnerException != null)
					exception = exception.InnerException;
				text.Append(exception.GetType().FullName);
				text.Append(": ");
				text.Append(exception.Message);
			}
			return text.ToString();
		}
	}
}
