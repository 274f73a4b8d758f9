using System;
using System.Text;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Event arguments for sequence load events.
	/// </summary>
	[Serializable]
	public partial class SequenceLoadEventArgs: EventArgs
	{
		private string m_name;
		private bool m_isSequential;
		/// <summary>
		/// Only meaningful when the load is sequential; the LoadState getter refuses to return it
		/// otherwise.
		/// </summary>
		private int m_loadState;

		/// <summary> 
		/// Construct with the given parameters.
		/// <param name="name"> The target of the load (a single sequence or the entire sequence bundle).  </param>
		/// <param name="isSequential">  Whether multiple loads have completed and how many. </param>
		/// <param name="loadState">  Whether multiple loads have completed and how many. </param>
		/// </summary>
		public SequenceLoadEventArgs(string name, bool isSequential, int loadState)
		{
			m_name = name;
			m_isSequential = isSequential;
			m_loadState = loadState;
		}

		/// <summary>
		/// Determine whether this load is part of a sequence of loads.
		/// </summary>
		public bool IsSequential
		{
			get { return m_isSequential; }
		}

		/// <summary>
		///Determine the current state of the sequence of loads.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// <para>Throws an exception if this load is not part of a sequence.</para>
		/// </exception>
		public int LoadState
		{
			get 
			{
				// LoadState throws a SequenceCompilationException rather than the
				// InvalidOperationException named in its documentation.
				if (! m_isSequential)
				{
					throw new SequenceCompilationException(SR.GetString("SeqNaLoadState"));
				}
				return m_loadState; 
			}
		}

		/// <summary>
		/// Determine the name of the sequence loaded, if this load is not part of a sequence.
		/// </summary>
		public string Name
		{
			// Name is returned whether or not the load is sequential.
			get { return m_name; }
		}
	}
}
