using System;
using System.Windows.Forms;

namespace Sequencing.Example
{
	/// <summary>
	/// Starts the example host: the main form, opening the sequence file named on the command
	/// line, if any.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The entry point.
		/// </summary>
		/// <param name="args">An optional sequence file to open.</param>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm((args.Length > 0) ? args[0] : null));
		}
	}
}
