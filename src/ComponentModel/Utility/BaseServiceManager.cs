using System;
using System.Collections;

namespace Agilent.TMFramework.ComponentModel.Utility
{
	/// <summary>
	/// A container of services: the services added to it are returned by GetService, and the
	/// requests for any other service go to the parent provider.
	/// </summary>
	public class BaseServiceManager : IServiceProvider
	{
		private IServiceProvider m_parent;
		/// <summary>
		/// The services added here, by service type.
		/// </summary>
		private Hashtable m_services = new Hashtable();

		/// <summary>
		/// Construct on top of a parent provider.
		/// </summary>
		/// <param name="parent">The provider asked for the services this one does not hold; may be null.</param>
		/// <param name="promoteToParent">False: the services added stay in this manager.</param>
		public BaseServiceManager(IServiceProvider parent, bool promoteToParent)
		{
			m_parent = parent;
		}

		/// <summary>
		/// Adds a service, replacing any service of that type added before.
		/// </summary>
		/// <param name="serviceType">The type of service.</param>
		/// <param name="serviceInstance">The object that gives the service.</param>
		public void AddService(Type serviceType, object serviceInstance)
		{
			lock (m_services.SyncRoot)
			{
				m_services[serviceType] = serviceInstance;
			}
		}

		/// <summary>
		/// Returns a service added here, or else asks the parent.
		/// </summary>
		/// <param name="serviceType">The type of service.</param>
		/// <returns>The service, or null when neither this manager nor its parent has it.</returns>
		public object GetService(Type serviceType)
		{
			object service;
			lock (m_services.SyncRoot)
			{
				service = m_services[serviceType];
			}

			if (service == null && m_parent != null)
				service = m_parent.GetService(serviceType);

			return service;
		}
	}
}
