using Galviren.ConvertObjects;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galviren
{
	/// <summary>
	/// Publishing is the job of IPublishService. This interface only reports found and lost
	/// services.
	/// </summary>
	public interface IDiscoveryService : IDisposable
	{
		void StartDiscoveryServices();

		void StopDiscoveryServices();

		/// <summary>
		/// The profile itself is the event argument, so no EventArgs wrapper is involved.
		/// </summary>
		event EventHandler<ServerServiceProfile> ServiceDiscovered;

		/// <summary>
		/// This is raised for services previously found that have stopped answering or been
		/// withdrawn.
		/// </summary>
		event EventHandler<ServerServiceProfile> ServiceTurnedOff;
	}

	/// <summary>
	/// Optional read-only diagnostic snapshot of LAN services known by <see cref="IDiscoveryService"/>.
	/// </summary>
	public interface ILanServiceLiveness
	{
		/// <summary>Returns a snapshot of the known LAN services.</summary>
		IReadOnlyList<LanServiceLivenessInfo> GetKnownLanServices();

		/// <summary>
		/// Requests an immediate refresh of all known services.
		/// </summary>
		bool RequestDiscoveryRefresh();
	}

	/// <summary>
	/// Optional recheck for a single known LAN service instance.
	/// </summary>
	public interface ILanServiceRecheck
	{
		/// <summary>
		/// Runs an immediate recheck for one known service.
		/// </summary>
		/// <param name="serviceInstanceName">Service instance name as reported by <see cref="ILanServiceLiveness.GetKnownLanServices"/>.</param>
		/// <param name="timeoutSeconds">Optional per-call timeout override in seconds.</param>
		/// <returns>True when recheck result is OK; otherwise false.</returns>
		bool RequestRecheck(string serviceInstanceName, int timeoutSeconds = 0);
	}
}
