// Stand-in for the licence server's client library: the error it throws when a feature is refused.
using System;
using System.Runtime.Serialization;

namespace Agilent.Adn.Licensing
{
	/// <summary>
	/// Thrown when a licence check fails. The major number tells why (see the Lm constants of
	/// <see cref="LicenseUtil"/>); the minor and system numbers give details.
	/// </summary>
	[Serializable]
	public class AdnLicenseException : Exception
	{
		private const string s_majorName = "MajorErrorNumber";
		private const string s_minorName = "MinorErrorNumber";
		private const string s_systemName = "SystemErrorNumber";

		private int m_majorErrorNumber;
		private int m_minorErrorNumber;
		private int m_systemErrorNumber;

		#region construction

		/// <summary>
		/// Construct an AdnLicenseException.
		/// </summary>
		/// <param name="message">Text telling why the check failed.</param>
		/// <param name="majorErrorNumber">The major error number.</param>
		/// <param name="minorErrorNumber">The minor error number.</param>
		/// <param name="systemErrorNumber">The operating system's error number, 0 if none.</param>
		public AdnLicenseException(string message, int majorErrorNumber, int minorErrorNumber, int systemErrorNumber)
			: base(message)
		{
			m_majorErrorNumber = majorErrorNumber;
			m_minorErrorNumber = minorErrorNumber;
			m_systemErrorNumber = systemErrorNumber;
		}

		/// <summary>
		/// Construct an AdnLicenseException from serialized data.
		/// </summary>
		protected AdnLicenseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_majorErrorNumber = info.GetInt32(s_majorName);
			m_minorErrorNumber = info.GetInt32(s_minorName);
			m_systemErrorNumber = info.GetInt32(s_systemName);
		}

		#endregion

		#region properties

		/// <summary>
		/// The major error number.
		/// </summary>
		public int MajorErrorNumber
		{
			get { return m_majorErrorNumber; }
		}

		/// <summary>
		/// The minor error number.
		/// </summary>
		public int MinorErrorNumber
		{
			get { return m_minorErrorNumber; }
		}

		/// <summary>
		/// The operating system's error number, 0 if none.
		/// </summary>
		public int SystemErrorNumber
		{
			get { return m_systemErrorNumber; }
		}

		#endregion

		/// <summary>
		/// Stores the error numbers with the exception's data.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(s_majorName, m_majorErrorNumber);
			info.AddValue(s_minorName, m_minorErrorNumber);
			info.AddValue(s_systemName, m_systemErrorNumber);
		}
	}
}
