using System;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// Holds the service provider that framework code asks for services when it has no site of
	/// its own (for example the type resolution service of the host). One per application domain.
	/// </summary>
	public sealed class TmDefaultServiceProvider
	{
		private static volatile IServiceProvider s_defaultServiceProvider;

		private TmDefaultServiceProvider()
		{
		}

		/// <summary>
		/// The default service provider; null when none was set.
		/// </summary>
		public static IServiceProvider DefaultServiceProvider
		{
			get { return s_defaultServiceProvider; }
			set { s_defaultServiceProvider = value; }
		}

		/// <summary>
		/// Asks the default service provider for a service.
		/// </summary>
		/// <param name="serviceType">The type of service.</param>
		/// <returns>The service, or null when there is no default provider or it lacks the service.</returns>
		public static object GetService(Type serviceType)
		{
			IServiceProvider provider = s_defaultServiceProvider;
			if (provider == null)
				return null;

			return provider.GetService(serviceType);
		}
	}
}
