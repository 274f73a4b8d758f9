using System;
using System.ComponentModel;
using System.Threading;
using Agilent.TMFramework.ComponentModel.Exceptions;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// A component that is assembled, set up, run and cleaned up through a state machine. Derived
	/// classes do their work in the User* methods; the public methods move the state and call them.
	/// </summary>
	/// <remarks>
	/// <para>The states and what moves them:</para>
	/// <list type="bullet">
	/// <item>Assemble: NotExecuting -> Initializing -> (UserAssemble) -> Initialized. From any other
	/// state that is not busy it first does Clear. An exception from UserAssemble returns to
	/// NotExecuting; an abort requested during Initializing ends in Terminated and throws
	/// <see cref="AbortedException"/>, a stop (possible once paused there) ends in Stopped and
	/// throws <see cref="StoppedException"/>.</item>
	/// <item>Setup: assembles first when NotExecuting, resets a finished run (UserClear(false),
	/// back to Initialized) when Completed, Stopped, Terminated or Idle, then calls UserSetup. The
	/// state stays Initialized.</item>
	/// <item>Run: assembles and sets up when that was not done (a finished run is reset as by
	/// Setup), then Starting -> (UserPublishBeforeRun) -> Running -> (UserRun) ->
	/// (UserPublishResult) -> Completed. A <see cref="StoppedException"/> out of UserRun ends in
	/// Stopped, an <see cref="AbortedException"/> in Terminated with Outcome Terminated; neither
	/// leaves Run. Any other exception ends in Terminated with Outcome Error (Terminated for a
	/// thread abort) and is thrown on. When UserRun returns while a stop or abort is still pending
	/// (nobody noticed it), the run ends Stopped or Terminated all the same. With
	/// <see cref="AutoCleanup"/> a Completed run is followed by Cleanup.</item>
	/// <item>Cleanup: from Initialized, Completed, Stopped, Terminated or Idle: UserCleanup, then
	/// Idle.</item>
	/// <item>Clear: from any state that is not busy: UserClear(true), the children are removed from
	/// Components, the outcome is reset, then NotExecuting (the initial state).</item>
	/// </list>
	/// <para>Busy states (Clear, Assemble, Setup and Run refuse them): Initializing, Starting,
	/// Running, Pausing, Paused, Stopping, Aborting. A refused change throws
	/// <see cref="InvalidStateTransitionException"/>.</para>
	/// <para>Requests. Pause, Resume, Stop and Abort may be called from any thread (the UI) while
	/// Run runs on another one. They only record the request and change the state at once:</para>
	/// <list type="bullet">
	/// <item>Pause: Initializing, Starting or Running -> Pausing (Pausing or Paused: nothing).</item>
	/// <item>Resume: Pausing or Paused -> Running (back to Initializing when paused from there),
	/// and wakes the paused run.</item>
	/// <item>Stop: Starting, Running, Pausing or Paused -> Stopping (Stopping or Aborting:
	/// nothing).</item>
	/// <item>Abort: Initializing, Starting, Running, Pausing, Paused or Stopping -> Aborting
	/// (Aborting: nothing). When already Stopped it throws <see cref="StoppedException"/>, when
	/// already Terminated <see cref="AbortedException"/>.</item>
	/// </list>
	/// <para>Stop and Abort are passed on to every child in Components that is a TmExecutable in
	/// a busy state, so a stop of the root reaches the flow control that is running; executables
	/// held elsewhere (a field) get them from their owner's override, as ExternalSequenceFlowControl
	/// does. Pause and Resume act on this executable only; a derived class passes them on where it
	/// needs to.</para>
	/// <para>The running code notices the requests by calling <see cref="CheckRequests"/> at its
	/// safe points (a flow control: before each item). It throws AbortedException when an abort is
	/// pending, StoppedException when a stop is pending, and when the state is Pausing it moves to
	/// Paused and blocks the calling (runtime) thread until Resume (back to Running, it returns),
	/// Stop or Abort (it throws). A breakpoint is thus: Pause(); CheckRequests();.</para>
	/// <para>StateChanged is raised on the thread that made the change, outside any lock, with the
	/// state left and the state entered. ChildStateChanged is raised by derived classes through
	/// <see cref="OnChildStateChanged"/>; nothing here forwards the children's events.</para>
	/// <para>Derived classes set the outcome through the protected setter of
	/// <see cref="Outcome"/>. The base constructor calls the virtual InitializeProperties.</para>
	/// </remarks>
	public class TmExecutable : TmComponent, ITmExecutable
	{
		/// <summary>
		/// Guards the state and the requests; the paused run waits on it.
		/// </summary>
		private readonly object m_sync = new object();
		private volatile TmExecutableState m_state = TmExecutableState.NotExecuting;
		private Outcome m_outcome = Outcome.Unspecified;
		private bool m_autoCleanup;
		/// <summary>
		/// Set by Setup, cleared when a run ends or the executable is cleared or cleaned up, so Run
		/// sets up only when Setup was not called before it.
		/// </summary>
		private bool m_setUp;
		private bool m_stopRequested;
		private bool m_abortRequested;
		/// <summary>
		/// The state that Resume returns to: Initializing when the pause was asked for while
		/// assembling, otherwise Running.
		/// </summary>
		private TmExecutableState m_resumeState = TmExecutableState.Running;

		#region Construction

		/// <summary>
		/// Creates the executable in the NotExecuting state.
		/// </summary>
		public TmExecutable()
		{
		}

		/// <summary>
		/// Creates the executable in the NotExecuting state and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the executable joins.</param>
		public TmExecutable(IContainer container)
			: base(container)
		{
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised when the state of this executable changes.
		/// </summary>
		public event TmExecutableStateChangeEventHandler StateChanged;

		/// <summary>
		/// Raised when the state of a child of this executable changes.
		/// </summary>
		public event TmExecutableChildStateChangeEventHandler ChildStateChanged;

		#endregion

		#region Public properties

		/// <summary>
		/// The current state.
		/// </summary>
		public TmExecutableState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// The outcome of the last run: reset to Unspecified when a run starts, Terminated when it
		/// is aborted, Error when it fails; otherwise whatever the derived class sets.
		/// </summary>
		public virtual Outcome Outcome
		{
			get { return m_outcome; }
			protected set { m_outcome = value; }
		}

		/// <summary>
		/// When true, a run that completes is cleaned up at once (and ends Idle). False by default:
		/// a completed run stays Completed.
		/// </summary>
		public bool AutoCleanup
		{
			get { return m_autoCleanup; }
			set { m_autoCleanup = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Assembles the executable: NotExecuting -> Initializing -> Initialized.
		/// </summary>
		public void Assemble()
		{
			if (m_state != TmExecutableState.NotExecuting)
				Clear();

			ChangeState(TmExecutableState.Initializing, TmExecutableState.NotExecuting);

			try
			{
				UserAssemble();
			}
			catch (AbortedException)
			{
				EndTerminated(Outcome.Terminated);
				throw;
			}
			catch (Exception)
			{
				lock (m_sync)
				{
					m_abortRequested = false;
					m_stopRequested = false;
				}
				SetState(TmExecutableState.NotExecuting);
				throw;
			}

			bool aborted;
			bool stopped;
			lock (m_sync)
			{
				aborted = m_abortRequested;
				stopped = m_stopRequested;
			}

			if (aborted)
			{
				EndTerminated(Outcome.Terminated);
				throw new AbortedException();
			}
			if (stopped)
			{
				SetState(TmExecutableState.Stopped);
				throw new StoppedException();
			}

			SetState(TmExecutableState.Initialized);
		}

		/// <summary>
		/// Sets the executable up for a run, assembling it first when needed.
		/// </summary>
		public void Setup()
		{
			TmExecutableState state = m_state;
			if (IsBusy(state))
				throw new InvalidStateTransitionException(state, TmExecutableState.Initialized);

			if (state == TmExecutableState.NotExecuting)
				Assemble();
			else if (state != TmExecutableState.Initialized)
				ResetRun();

			UserSetup();
			m_setUp = true;
		}

		/// <summary>
		/// Runs the executable and returns when the run has ended (Completed, Stopped or
		/// Terminated).
		/// </summary>
		public void Run()
		{
			TmExecutableState state = m_state;
			if (IsBusy(state))
				throw new InvalidStateTransitionException(state, TmExecutableState.Starting);

			bool completed = false;
			try
			{
				if (state == TmExecutableState.NotExecuting)
					Assemble();
				else if (state != TmExecutableState.Initialized)
					ResetRun();

				if (!m_setUp)
					Setup();

				lock (m_sync)
				{
					m_stopRequested = false;
					m_abortRequested = false;
					m_outcome = Outcome.Unspecified;
				}
				ChangeState(TmExecutableState.Starting, TmExecutableState.Initialized);

				UserPublishBeforeRun();

				// A request made while starting keeps its state (Pausing, Stopping, Aborting).
				ChangeState(TmExecutableState.Running, TmExecutableState.Starting, false);

				UserRun();

				// A request that the running code did not notice still ends the run.
				lock (m_sync)
				{
					if (m_abortRequested)
						throw new AbortedException();
					if (m_stopRequested)
						throw new StoppedException();
				}

				UserPublishResult();

				m_setUp = false;
				SetState(TmExecutableState.Completed);
				completed = true;
			}
			catch (StoppedException)
			{
				m_setUp = false;
				SetState(TmExecutableState.Stopped);
			}
			catch (AbortedException)
			{
				m_setUp = false;
				EndTerminated(Outcome.Terminated);
			}
			catch (Exception exception)
			{
				m_setUp = false;
				EndTerminated((exception is ThreadAbortException) ? Outcome.Terminated : Outcome.Error);
				throw;
			}

			if (completed && m_autoCleanup)
				Cleanup();
		}

		/// <summary>
		/// Cleans up after a run (or after Setup): UserCleanup, then Idle.
		/// </summary>
		public void Cleanup()
		{
			TmExecutableState state = m_state;
			switch (state)
			{
				case TmExecutableState.Initialized:
				case TmExecutableState.Completed:
				case TmExecutableState.Stopped:
				case TmExecutableState.Terminated:
				case TmExecutableState.Idle:
					break;
				default:
					throw new InvalidStateTransitionException(state, TmExecutableState.Idle);
			}

			UserCleanup();
			m_setUp = false;
			SetState(TmExecutableState.Idle);
		}

		/// <summary>
		/// Returns the executable to its initial state (NotExecuting, unassembled).
		/// </summary>
		public override void Clear()
		{
			TmExecutableState state = m_state;
			if (IsBusy(state))
				throw new InvalidStateTransitionException(state, TmExecutableState.NotExecuting);

			UserClear(true);
			RemoveComponents();

			lock (m_sync)
			{
				m_setUp = false;
				m_stopRequested = false;
				m_abortRequested = false;
				m_outcome = Outcome.Unspecified;
			}
			SetState(TmExecutableState.NotExecuting);
		}

		/// <summary>
		/// Requests a pause: Initializing, Starting or Running -> Pausing. The run pauses (Paused)
		/// at its next <see cref="CheckRequests"/>.
		/// </summary>
		public virtual void Pause()
		{
			TmExecutableState previous;
			lock (m_sync)
			{
				previous = m_state;
				switch (previous)
				{
					case TmExecutableState.Initializing:
					case TmExecutableState.Starting:
					case TmExecutableState.Running:
						m_resumeState = (previous == TmExecutableState.Initializing) ? previous : TmExecutableState.Running;
						m_state = TmExecutableState.Pausing;
						break;
					case TmExecutableState.Pausing:
					case TmExecutableState.Paused:
						return;
					default:
						throw new InvalidStateTransitionException(previous, TmExecutableState.Pausing);
				}
			}
			RaiseStateChanged(previous, TmExecutableState.Pausing);
		}

		/// <summary>
		/// Resumes: Pausing or Paused -> Running (Initializing when the pause was asked for while
		/// assembling); a run blocked in <see cref="CheckRequests"/> goes on.
		/// </summary>
		public virtual void Resume()
		{
			TmExecutableState previous;
			TmExecutableState state;
			lock (m_sync)
			{
				previous = m_state;
				if (previous != TmExecutableState.Pausing && previous != TmExecutableState.Paused)
					throw new InvalidStateTransitionException(previous, m_resumeState);

				state = m_resumeState;
				m_state = state;
				Monitor.PulseAll(m_sync);
			}
			RaiseStateChanged(previous, state);
		}

		/// <summary>
		/// Requests a stop: Starting, Running, Pausing or Paused -> Stopping, passed on to the busy
		/// children. The run ends Stopped at its next <see cref="CheckRequests"/> (a paused run
		/// wakes for it) or when UserRun returns.
		/// </summary>
		public virtual void Stop()
		{
			TmExecutableState previous;
			lock (m_sync)
			{
				previous = m_state;
				switch (previous)
				{
					case TmExecutableState.Starting:
					case TmExecutableState.Running:
					case TmExecutableState.Pausing:
					case TmExecutableState.Paused:
						m_stopRequested = true;
						m_state = TmExecutableState.Stopping;
						Monitor.PulseAll(m_sync);
						break;
					case TmExecutableState.Stopping:
					case TmExecutableState.Aborting:
						return;
					default:
						throw new InvalidStateTransitionException(previous, TmExecutableState.Stopping);
				}
			}
			RaiseStateChanged(previous, TmExecutableState.Stopping);

			foreach (TmExecutable child in BusyChildren())
			{
				try
				{
					child.Stop();
				}
				catch (InvalidStateTransitionException)
				{
					// The child ended meanwhile.
				}
			}
		}

		/// <summary>
		/// Requests an abort: Initializing, Starting, Running, Pausing, Paused or Stopping ->
		/// Aborting, passed on to the busy children. The run ends Terminated (Outcome Terminated)
		/// at its next <see cref="CheckRequests"/> or when UserRun (or UserAssemble) returns.
		/// </summary>
		/// <exception cref="StoppedException">The executable had already stopped.</exception>
		/// <exception cref="AbortedException">The executable had already been aborted.</exception>
		public virtual void Abort()
		{
			TmExecutableState previous;
			lock (m_sync)
			{
				previous = m_state;
				switch (previous)
				{
					case TmExecutableState.Initializing:
					case TmExecutableState.Starting:
					case TmExecutableState.Running:
					case TmExecutableState.Pausing:
					case TmExecutableState.Paused:
					case TmExecutableState.Stopping:
						m_abortRequested = true;
						m_state = TmExecutableState.Aborting;
						Monitor.PulseAll(m_sync);
						break;
					case TmExecutableState.Aborting:
						return;
					case TmExecutableState.Stopped:
						throw new StoppedException();
					case TmExecutableState.Terminated:
						throw new AbortedException();
					default:
						throw new InvalidStateTransitionException(previous, TmExecutableState.Aborting);
				}
			}
			RaiseStateChanged(previous, TmExecutableState.Aborting);

			foreach (TmExecutable child in BusyChildren())
			{
				try
				{
					child.Abort();
				}
				catch (InvalidStateTransitionException)
				{
					// The child ended meanwhile.
				}
				catch (StoppedException)
				{
				}
				catch (AbortedException)
				{
				}
			}
		}

		/// <summary>
		/// Called by the running code (on the runtime thread) at its safe points to honour the
		/// pending requests: throws <see cref="AbortedException"/> or <see cref="StoppedException"/>
		/// when an abort or a stop is pending; when a pause is pending, moves to Paused and blocks
		/// until Resume (then returns, Running) or Stop/Abort (then throws).
		/// </summary>
		public void CheckRequests()
		{
			lock (m_sync)
			{
				ThrowIfStopRequested();
				if (m_state != TmExecutableState.Pausing)
					return;

				m_state = TmExecutableState.Paused;
			}
			RaiseStateChanged(TmExecutableState.Pausing, TmExecutableState.Paused);

			lock (m_sync)
			{
				while (m_state == TmExecutableState.Paused && !m_stopRequested && !m_abortRequested)
					Monitor.Wait(m_sync);

				ThrowIfStopRequested();
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Builds what the executable needs to run. Called by Assemble in the Initializing state.
		/// </summary>
		protected virtual void UserAssemble()
		{
		}

		/// <summary>
		/// Prepares a run. Called by Setup (and by Run when Setup was not called).
		/// </summary>
		protected virtual void UserSetup()
		{
		}

		/// <summary>
		/// Does the work of the run. Called by Run in the Running state.
		/// </summary>
		protected virtual void UserRun()
		{
		}

		/// <summary>
		/// Clears what a run (and, when toUnassembled, the assembly) left behind. Called by Clear
		/// with true, and with false when a finished executable is set up or run again.
		/// </summary>
		/// <param name="toUnassembled">True to go back to the unassembled state.</param>
		protected virtual void UserClear(bool toUnassembled)
		{
		}

		/// <summary>
		/// Releases what the run held. Called by Cleanup.
		/// </summary>
		protected virtual void UserCleanup()
		{
		}

		/// <summary>
		/// Publishes what is known before the run. Called by Run in the Starting state.
		/// </summary>
		protected virtual void UserPublishBeforeRun()
		{
		}

		/// <summary>
		/// Publishes the result of a completed run. Called by Run after UserRun.
		/// </summary>
		protected virtual void UserPublishResult()
		{
		}

		/// <summary>
		/// Raises <see cref="StateChanged"/> with this executable as the sender.
		/// </summary>
		protected virtual void OnStateChanged(TmExecutableStateChangeEventArgs e)
		{
			TmExecutableStateChangeEventHandler handler = StateChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises <see cref="ChildStateChanged"/> with this executable as the sender.
		/// </summary>
		protected virtual void OnChildStateChanged(TmExecutableChildStateChangeEventArgs e)
		{
			TmExecutableChildStateChangeEventHandler handler = ChildStateChanged;
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region Private detail

		/// <summary>
		/// True for the states in which an assembly or a run is in progress.
		/// </summary>
		private static bool IsBusy(TmExecutableState state)
		{
			switch (state)
			{
				case TmExecutableState.Initializing:
				case TmExecutableState.Starting:
				case TmExecutableState.Running:
				case TmExecutableState.Pausing:
				case TmExecutableState.Paused:
				case TmExecutableState.Stopping:
				case TmExecutableState.Aborting:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Must be called inside the lock.
		/// </summary>
		private void ThrowIfStopRequested()
		{
			if (m_abortRequested)
				throw new AbortedException();
			if (m_stopRequested)
				throw new StoppedException();
		}

		/// <summary>
		/// The children in Components that are executables in a busy state.
		/// </summary>
		private TmExecutable[] BusyChildren()
		{
			IComponent[] children = new IComponent[Components.Components.Count];
			Components.Components.CopyTo(children, 0);

			System.Collections.ArrayList busy = new System.Collections.ArrayList();
			foreach (IComponent child in children)
			{
				TmExecutable executable = child as TmExecutable;
				if (executable != null && executable != this && IsBusy(executable.State))
					busy.Add(executable);
			}
			return (TmExecutable[]) busy.ToArray(typeof(TmExecutable));
		}

		/// <summary>
		/// Takes a finished executable back to Initialized, keeping its assembly.
		/// </summary>
		private void ResetRun()
		{
			UserClear(false);

			lock (m_sync)
			{
				m_setUp = false;
				m_stopRequested = false;
				m_abortRequested = false;
				m_outcome = Outcome.Unspecified;
			}
			SetState(TmExecutableState.Initialized);
		}

		private void EndTerminated(Outcome outcome)
		{
			lock (m_sync)
			{
				m_outcome = outcome;
			}
			SetState(TmExecutableState.Terminated);
		}

		/// <summary>
		/// Moves to a state whatever the current one, and raises StateChanged when it changed.
		/// </summary>
		private void SetState(TmExecutableState state)
		{
			TmExecutableState previous;
			lock (m_sync)
			{
				previous = m_state;
				m_state = state;
				Monitor.PulseAll(m_sync);
			}
			if (previous != state)
				RaiseStateChanged(previous, state);
		}

		/// <summary>
		/// Moves from one given state to another; throws when the current state is another one.
		/// </summary>
		private void ChangeState(TmExecutableState state, TmExecutableState from)
		{
			ChangeState(state, from, true);
		}

		/// <summary>
		/// Moves from one given state to another. When the current state is another one, throws
		/// or (throwIfOther false) leaves it.
		/// </summary>
		private void ChangeState(TmExecutableState state, TmExecutableState from, bool throwIfOther)
		{
			TmExecutableState previous;
			lock (m_sync)
			{
				previous = m_state;
				if (previous != from)
				{
					if (throwIfOther)
						throw new InvalidStateTransitionException(previous, state);
					return;
				}
				m_state = state;
			}
			RaiseStateChanged(previous, state);
		}

		private void RaiseStateChanged(TmExecutableState previous, TmExecutableState state)
		{
			OnStateChanged(new TmExecutableStateChangeEventArgs((int) previous, (int) state));
		}

		#endregion
	}
}
