/*
 * Carries a sequence name and a loaded flag as event data, both fixed at construction and exposed
 * read-only.
 */
using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	public partial class SequenceLoadEventArgs : EventArgs
	{
		private bool m_loaded;
		private string m_sequenceName = string.Empty;
		/// <summary>Required constructor.</summary>
		public SequenceLoadEventArgs(string sequenceName, bool loaded)
		{
			// A null name passed here replaces the empty-string default.
			m_sequenceName = sequenceName;
			m_loaded = loaded;
		}

		public string SequenceName
		{
			get {return m_sequenceName;}
		}

		public bool Loaded
		{
			get {return m_loaded;}
		}
	}
}
