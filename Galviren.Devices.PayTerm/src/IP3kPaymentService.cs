/*
 * Declares one cancellable async call that takes Nexo request JSON and returns a string result.
 */
namespace Galviren.Devices.PayTerm;

public interface IP3kPaymentService
{
    Task<string> NexoIntentExecute(string nexoJsonRequestData, CancellationToken cancellationToken);
}
