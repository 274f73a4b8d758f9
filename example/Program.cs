using System;
using System.Windows.Forms;

namespace Sequencing.Example
{
	/// <summary>
	/// Starts the example host: the main form, opening the sequence file named on the command
	/// line, if any; with /domain the host lives in an application domain of its own.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The entry point.
		/// </summary>
		/// <param name="args">Optionally /domain, then a sequence file to open.</param>
		[STAThread]
		public static void Main(string[] args)
		{
			bool inSeparateDomain = (args.Length > 0 && args[0] == "/domain");
			int fileIndex = inSeparateDomain ? 1 : 0;
			Application.EnableVisualStyles();
			Application.Run(new MainForm((args.Length > fileIndex) ? args[fileIndex] : null, inSeparateDomain));
		}
	}
}
