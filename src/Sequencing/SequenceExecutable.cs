using System;
using System.ComponentModel;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// An executable of the sequence runtime (the sequence itself and its flow controls) that can
	/// be stepped: it carries the step that the user asked for.
	/// </summary>
	/// <remarks>
	/// The step request travels down to the flow control that is paused (or that is about to run
	/// an item) and back up when that flow control ends before it could act on it: whoever hands
	/// it on clears its own copy, so a request acts only once.
	/// </remarks>
	public class SequenceExecutable : TmExecutable
	{
		private volatile StepKind m_stepRequested = StepKind.None;

		/// <summary>
		/// Creates the executable.
		/// </summary>
		public SequenceExecutable()
		{
		}

		/// <summary>
		/// Creates the executable and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the executable joins.</param>
		public SequenceExecutable(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// The pending step request; <see cref="StepKind.None"/> when there is none.
		/// </summary>
		[Browsable(false)]
		public StepKind StepRequested
		{
			get { return m_stepRequested; }
			set { m_stepRequested = value; }
		}
	}
}
