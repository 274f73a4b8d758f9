// Stand-in for the licence server's client library: it always refuses.
using System;

namespace Agilent.Adn.Licensing
{
	/// <summary>
	/// Checks a feature against the licence server. No licence server and no licence file are
	/// known here, so every feature is refused.
	/// </summary>
	public sealed class LicenseUtil
	{
		#region error numbers

		/// <summary>
		/// Major error number: no licence file or server configuration was found.
		/// </summary>
		public const int LmNoConfFile = -1;

		/// <summary>
		/// Major error number: the licence holds no such feature.
		/// </summary>
		public const int LmNoFeature = -5;

		#endregion

		private LicenseUtil()
		{
		}

		#region public methods

		/// <summary>
		/// Validates a feature of a product. Returns normally only when the feature is licensed;
		/// here no feature is, so it always throws.
		/// </summary>
		/// <param name="feature">Name of the licensed feature.</param>
		/// <param name="version">Version of the feature.</param>
		/// <param name="productKey">The product key, empty when none is installed.</param>
		/// <param name="isTrial">Whether an evaluation licence may be used.</param>
		/// <param name="licenseFileName">The licence file that granted the feature.</param>
		/// <param name="isSerialized">Whether the licence carries a serial number.</param>
		/// <exception cref="AdnLicenseException">Always, with <see cref="LmNoFeature"/>.</exception>
		public static void ValidateLicense(string feature, string version, string productKey, bool isTrial,
			out string licenseFileName, out bool isSerialized)
		{
			licenseFileName = string.Empty;
			isSerialized = false;

			throw new AdnLicenseException(
				string.Format("No such feature exists: {0} version {1}.", feature, version),
				LmNoFeature, 0, 0);
		}

		#endregion
	}
}
