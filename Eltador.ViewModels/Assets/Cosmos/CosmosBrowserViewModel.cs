/*
 * Polls the catalogue address in a background loop while at least one listener is registered. It
 * raises ClientAvailabilityChanged only when a probe's answer differs from the last one. Start and
 * stop calls are counted, so nested listeners share one loop, and the loop is cancelled when the
 * last one stops.
 */
using Eltador.ViewModels.Cosmos;

namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>
/// Watches whether the online catalogue answers while a browser shows it: between
/// <see cref="StartListening"/> and <see cref="StopListening"/> it asks the catalogue's address
/// every few seconds and tells each change of availability.
/// </summary>
public partial class CosmosBrowserViewModel
{
    /// <summary>The environment variable that points the catalogue at another address (a stand-in on this machine).</summary>
    public const string CatalogueAddressVariable = "ELTADOR_COSMOS_URL";

    private static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(5);
    private readonly HttpClient _httpClient = new() { Timeout = TimeSpan.FromSeconds(3) };
    private CancellationTokenSource? _listening;
    /// <summary>
    /// StartListening calls not yet matched by StopListening; two starts and one stop leave 1, and
    /// the loop keeps running.
    /// </summary>
    private int _listeners;

    public event EventHandler<CosmosAvailabilityChangedEventArgs>? ClientAvailabilityChanged;

    public CosmosClientType ClientType { get; protected init; } = CosmosClientType.AssetLibrary;

    public bool IsAvailable { get; private set; }

    public string ClientContext => ClientType.ToString();

    /// <summary>
    /// Read on each probe, so a changed environment variable takes effect on the next request; an
    /// unset or empty variable gives the built-in address.
    /// </summary>
    public static Uri CatalogueAddress =>
        new(Environment.GetEnvironmentVariable(CatalogueAddressVariable) is { Length: > 0 } address ? address : "https://cosmos.vendor.example/");

    public void StartListening()
    {
        if (Interlocked.Increment(ref _listeners) != 1)
        {
            return;
        }
        var listening = new CancellationTokenSource();
        _listening = listening;
        _ = ProbeAsync(listening.Token);
    }

    public void StopListening()
    {
        if (Interlocked.Decrement(ref _listeners) != 0)
        {
            return;
        }
        _listening?.Cancel();
        _listening = null;
    }

    private async Task ProbeAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            bool available;
            try
            {
                using var response = await _httpClient.GetAsync(CatalogueAddress, cancellationToken).ConfigureAwait(false);
                available = response.IsSuccessStatusCode;
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                // A failed request, or the client's 3-second timeout (a cancellation while the
                // token is not cancelled), counts as unavailable.
                available = false;
            }
            catch (OperationCanceledException)
            {
                return;
            }
            // IsAvailable starts false, so the first successful probe raises the event. Because of
            // ConfigureAwait(false), handlers may run off the UI thread.
            if (available != IsAvailable)
            {
                IsAvailable = available;
                ClientAvailabilityChanged?.Invoke(this, new CosmosAvailabilityChangedEventArgs(available));
            }
            try
            {
                await Task.Delay(ProbeInterval, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }
}
