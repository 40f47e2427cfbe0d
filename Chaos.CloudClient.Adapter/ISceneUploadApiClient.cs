using Chaos.CloudClient.Adapter.Dto;

namespace Chaos.CloudClient.Adapter.Client;

/// <summary>
/// A connection to the cloud client app for one scene upload: the app's page to show, the app's
/// events (a requested export, cancellation, completion), and the reports of the export's progress.
/// </summary>
public interface ISceneUploadApiClient : IAsyncDisposable
{
    /// <summary>The app's page for this upload, shown in a web view.</summary>
    Uri WebViewUri { get; }

    Task ReportSettingsAsync(SceneSettingsRequest settings);

    IAsyncEnumerable<EventResponse> GetEvents(CancellationToken cancellationToken);

    Task ReportProgressAsync(SceneProgressRequest progress, CancellationToken cancellationToken);

    Task ReportExportReadyAsync(SceneExportReadyRequest exportReady, CancellationToken cancellationToken);

    Task ReportErrorAsync(SceneErrorRequest error, CancellationToken cancellationToken);

    Task CancelUploadAsync(CancellationToken cancellationToken);
}

/// <summary>Connects to the cloud client app; throws <see cref="CloudClientNotFoundException"/> when it is not installed or not running.</summary>
public interface ISceneUploadApiClientFactory
{
    Task<ISceneUploadApiClient> CreateAsync(CancellationToken cancellationToken);
}

/// <summary>The cloud client app could not be reached.</summary>
public class CloudClientNotFoundException(string message, Exception? innerException = null) : Exception(message, innerException);
