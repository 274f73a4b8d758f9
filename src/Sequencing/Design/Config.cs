/*
 * Reads the host's initial configuration settings once and keeps them in a static field for later
 * reads.
 */
using System.Collections;
using Agilent.TMFramework.Sequencing;

namespace Agilent.TMFramework.Sequencing.Design
{
	#region class Config

	internal sealed class Config
	{
		private static Hashtable m_settings;

        internal static System.Collections.IDictionary InitialConfigurationSettings
		{
			get
			{
				// A null result from SequenceHost leaves the field null, so the host is asked
				// again next time.
				if (m_settings == null)
				{
                    m_settings = SequenceHost.InitialConfigurationSettings;
 				}
				return m_settings;
			}
		}
	}

	#endregion
}
