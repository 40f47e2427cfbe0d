// Stand-in for the cloud client desktop app (Chaos's, outside this build), which the plug-in reaches
// over gRPC on this machine. Its page's upload button (RequestUpload) asks the plug-in for an export;
// the folder the plug-in reports ready is zipped and uploaded to the web-standalone service given
// (the web services stand-in), or only recorded when none is given. It keeps what it was told.
using System.IO.Compression;
using System.Net.Http.Json;
using System.Threading.Channels;
using Chaos.CloudClient.Adapter.Client;
using Chaos.CloudClient.Adapter.Dto;
using Grpc.Core;

namespace Chaos.CloudClient.StandIn;

public sealed class CloudClientApp(Uri? uploadService = null) : ISceneUploadApiClientFactory
{
    private static readonly HttpClient Http = new();
    private Connection? _connection;

    /// <summary>Whether the app is installed and running; otherwise connecting fails as with no app.</summary>
    public bool IsRunning { get; set; } = true;

    public string? SceneName { get; private set; }

    public List<int> Progress { get; } = [];

    public SceneErrorRequest? Error { get; private set; }

    /// <summary>The files of the folder reported ready, relative to it.</summary>
    public List<string> ExportedFiles { get; } = [];

    /// <summary>The id the web-standalone service gave the uploaded scene.</summary>
    public Guid? UploadedPackage { get; private set; }

    public bool UploadCancelled { get; private set; }

    public bool IsConnected => _connection is { IsDisposed: false };

    public Task<ISceneUploadApiClient> CreateAsync(CancellationToken cancellationToken)
    {
        if (!IsRunning)
            throw new CloudClientNotFoundException("The cloud client app is not running.");
        _connection = new Connection(this);
        return Task.FromResult<ISceneUploadApiClient>(_connection);
    }

    /// <summary>The user pressed upload on the app's page.</summary>
    public void RequestUpload() => _connection?.Send(EventType.Requested);

    private async Task UploadAsync(string directory, CancellationToken cancellationToken)
    {
        ExportedFiles.AddRange(Directory.GetFiles(directory, "*", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(directory, f).Replace('\\', '/')).Order(StringComparer.Ordinal));
        if (uploadService is null)
            return;
        using var zip = new MemoryStream();
        ZipFile.CreateFromDirectory(directory, zip);
        var target = await Http.PostAsync(new Uri(uploadService, "request_upload"), null, cancellationToken);
        var slot = (await target.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<UploadSlot>(cancellationToken))!;
        (await Http.PutAsync(slot.UploadUrl, new ByteArrayContent(zip.ToArray()), cancellationToken)).EnsureSuccessStatusCode();
        var finish = $"finish_upload/{slot.Id}?licenseId=cloud-client&userId=cloud-client&eltadorVersion=stand-in&projectName={Uri.EscapeDataString(SceneName ?? "")}";
        (await Http.PostAsync(new Uri(uploadService, finish), null, cancellationToken)).EnsureSuccessStatusCode();
        UploadedPackage = slot.Id;
    }

    private sealed record UploadSlot(Guid Id, Uri UploadUrl);

    private sealed class Connection(CloudClientApp app) : ISceneUploadApiClient
    {
        private readonly Channel<EventResponse> _events = Channel.CreateUnbounded<EventResponse>();

        public bool IsDisposed { get; private set; }

        public Uri WebViewUri { get; } = new($"http://127.0.0.1/cloud-client/scene-upload/{Guid.NewGuid():N}");

        public void Send(EventType type, string? payload = null) => _events.Writer.TryWrite(new EventResponse(type, payload));

        public Task ReportSettingsAsync(SceneSettingsRequest settings)
        {
            app.SceneName = settings.SceneName;
            return Task.CompletedTask;
        }

        public async IAsyncEnumerable<EventResponse> GetEvents([System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            while (true)
            {
                EventResponse next;
                try
                {
                    next = await _events.Reader.ReadAsync(cancellationToken);
                }
                catch (OperationCanceledException e)
                {
                    // As a gRPC stream ends when its call is cancelled.
                    throw new RpcException(new Status(StatusCode.Cancelled, "Call canceled by the client.", e));
                }
                yield return next;
            }
        }

        public Task ReportProgressAsync(SceneProgressRequest progress, CancellationToken cancellationToken)
        {
            lock (app.Progress)
                app.Progress.Add(progress.Percent);
            return Task.CompletedTask;
        }

        public async Task ReportExportReadyAsync(SceneExportReadyRequest exportReady, CancellationToken cancellationToken)
        {
            try
            {
                await app.UploadAsync(exportReady.OutputDirectory, cancellationToken);
                Send(EventType.Completed);
            }
            catch (Exception e) when (e is HttpRequestException or IOException)
            {
                app.Error = new SceneErrorRequest(e.Message, SceneErrorSeverity.Fatal);
                Send(EventType.Failed, e.Message);
            }
        }

        public Task ReportErrorAsync(SceneErrorRequest error, CancellationToken cancellationToken)
        {
            app.Error = error;
            if (error.Severity == SceneErrorSeverity.Fatal)
                Send(EventType.Failed, error.Message);
            return Task.CompletedTask;
        }

        public Task CancelUploadAsync(CancellationToken cancellationToken)
        {
            app.UploadCancelled = true;
            Send(EventType.Cancelling);
            return Task.CompletedTask;
        }

        public ValueTask DisposeAsync()
        {
            IsDisposed = true;
            _events.Writer.TryComplete();
            return ValueTask.CompletedTask;
        }
    }
}
