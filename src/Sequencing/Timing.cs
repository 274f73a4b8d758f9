using System;
using System.Diagnostics;
using System.Threading;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// A time measurement and delay that a sequence can use as a variable: Start, then read
	/// <see cref="ElapsedSeconds"/> or Stop; <see cref="Wait"/> delays the run.
	/// </summary>
	public class Timing
	{
		/// <summary>
		/// Measures from the last Start; stopped until Start is called.
		/// </summary>
		private Stopwatch m_stopwatch = new Stopwatch();

		/// <summary>
		/// Creates a timing that is not measuring yet.
		/// </summary>
		public Timing()
		{
		}

		/// <summary>
		/// The seconds measured since the last <see cref="Start"/> (up to <see cref="Stop"/> when
		/// it was stopped); zero before the first Start.
		/// </summary>
		public double ElapsedSeconds
		{
			get { return m_stopwatch.Elapsed.TotalSeconds; }
		}

		/// <summary>
		/// Starts a new measurement from zero.
		/// </summary>
		public void Start()
		{
			m_stopwatch.Reset();
			m_stopwatch.Start();
		}

		/// <summary>
		/// Stops the measurement.
		/// </summary>
		/// <returns>The seconds measured since the last Start.</returns>
		public double Stop()
		{
			m_stopwatch.Stop();
			return m_stopwatch.Elapsed.TotalSeconds;
		}

		/// <summary>
		/// Blocks the calling (runtime) thread for a time.
		/// </summary>
		/// <param name="seconds">The time to wait in seconds; zero or less does not wait.</param>
		public static void Wait(double seconds)
		{
			if (seconds <= 0)
				return;

			Thread.Sleep(TimeSpan.FromSeconds(seconds));
		}

		/// <summary>
		/// The elapsed time as text, in seconds.
		/// </summary>
		public override string ToString()
		{
			return ElapsedSeconds.ToString() + " s";
		}
	}
}
