/*
 * Inter-app channel that sends scan codes and weights as strings and raises events for incoming
 * ones; IsAvailable tells whether it can be used.
 */
using System;
using System.Threading.Tasks;

namespace Galviren
{
	public interface IInterAppBus
	{
		bool IsAvailable { get; }
		Task TrySendScanAsync(string code, System.Threading.CancellationToken ct = default);
		Task TrySendWeightAsync(string weight, System.Threading.CancellationToken ct = default);
		event EventHandler<ScanReceivedEventArgs> ScanReceived;
		event EventHandler<WeightReceivedEventArgs> WeightReceived;
	}
}
