/*
 * Publishes a server service profile and withdraws it by service instance name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Galviren
{
	public interface IPublishService : IDisposable
	{
		void PublishService(ServerServiceProfile httpServerServiceProfile);

		void UnPublishService(string ServiceInstanceName);
	}
}
