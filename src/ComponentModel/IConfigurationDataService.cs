using System;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Marks a service that supplies configuration data. The library only uses it to find the
	/// assembly that holds the configuration types (see <see cref="ConfigurationData"/>).
	/// </summary>
	public interface IConfigurationDataService
	{
	}
}
