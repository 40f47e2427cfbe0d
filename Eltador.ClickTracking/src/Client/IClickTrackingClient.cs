/*
 * Contract for sending one JSON user-action report asynchronously, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.ClickTracking.Client;

public interface IClickTrackingClient
{
    Task SendReportAsync(string userActionReportJson, CancellationToken cancellationToken = default);
}
