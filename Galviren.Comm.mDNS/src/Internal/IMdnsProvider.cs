/*
 * Contract for an mDNS backend that publishes and withdraws service profiles, runs discovery,
 * reports services found or turned off through events, and lists known services with their
 * liveness.
 */
using System;
using System.Collections.Generic;

namespace Galviren.Comm.mDNS.Internal
{
	internal interface IMdnsProvider : IDisposable
	{
		string ProviderName { get; }
		bool IsRunning { get; }

		void PublishService(ServerServiceProfile serviceProfile);
		/// <summary>
		/// Withdrawal is looked up by instance name alone, not by the full profile given to
		/// PublishService.
		/// </summary>
		void UnPublishService(string serviceInstanceName);

		void StartDiscovery();
		void StopDiscovery();
		void RestartDiscoveryBurst();
		bool RequestRecheck(string instanceId, int timeoutSeconds = 0);
		bool RequestDiscoveryRefresh();
		IReadOnlyList<LanServiceLivenessInfo> GetKnownServices();

		event EventHandler<ServerServiceProfile>? ServiceDiscovered;
		event EventHandler<ServerServiceProfile>? ServiceTurnedOff;
	}
}
