/*
 * Keeps one gRPC link from the plugin to a local viewer app and forwards scene edits over it.
 * ConnectAsync reads the port from a lock file, opens a loopback channel, and starts a server
 * stream whose first event decides whether the connection is accepted. After acceptance, a
 * background monitor keeps reading that stream until the server stops, rejects the link or the
 * stream drops. _client is non-null only while a channel exists, and every scene method does
 * nothing without it. DisconnectAsync tears the link down, and the monitor reports loss through
 * ConnectionStateChanged.
 */
using Eltador;
using Eltador.Core.Logging;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using CyreLor;

using Grpc.Core;
using Grpc.Net.Client;

namespace Chaos.Envision.LiveLink
{
    /// <summary>
    /// Registered as a single instance, so every caller shares this connection state.
    /// </summary>
    public class EnvisionLiveLink : IEnvisionLiveLink
    {
        private readonly ILogger _logger;
        /// <summary>
        /// _channel and _client are set together and cleared together; null means there is no
        /// usable link.
        /// </summary>
        private GrpcChannel? _channel;
        private SceneService.SceneServiceClient? _client;
        /// <summary>
        /// Replaced on each accepted connection and cancelled by DisconnectAsync; a cancelled token
        /// is how a monitor knows it was stopped on purpose.
        /// </summary>
        private CancellationTokenSource? _monitorCts;
        /// <summary>
        /// Latest connection attempt, kept so that overlapping ConnectAsync calls share it; cleared
        /// by DisconnectAsync.
        /// </summary>
        private Task? _connectTask;
        /// <summary>
        /// True only between an accepted handshake and the next loss, rejection or disconnect.
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Raised with true once the handshake is accepted, and with false when the monitor sees a
        /// server stop, a rejection or a stream failure; DisconnectAsync itself never raises it.
        /// </summary>
        public event EventHandler<bool>? ConnectionStateChanged;

        public EnvisionLiveLink(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// While an attempt is running, callers get that same task instead of opening a second
        /// channel. A finished attempt, failed or not, is replaced by a new one unless the link is
        /// already up.
        /// </summary>
        public Task ConnectAsync(LiveLinkMetadata? metadata = null, CancellationToken cancellationToken = default)
        {
            if (_connectTask != null && !_connectTask.IsCompleted)
            {
                return _connectTask;
            }

            if (IsConnected)
            {
                return Task.CompletedTask;
            }

            _connectTask = ConnectInternalAsync(metadata, cancellationToken);
            return _connectTask;
        }

        private async Task ConnectInternalAsync(LiveLinkMetadata? metadata, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Envision: Connect");

            // Force HTTP/2 over cleartext (h2c)
            AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2UnencryptedSupport", true);

            // Ordinary failures in this block are logged and swallowed, so the returned task
            // completes normally with IsConnected false; only rejection and cancellation reach the
            // caller. Either way a failed attempt leaves no channel.
            try
            {
                // A missing lock file ends up in the general catch below and is logged as the
                // server not running.
                var lockFilePath = Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    "Chaos", "Envision", "eltador_livelink.lock");

                if (!File.Exists(lockFilePath))
                {
                    throw new FileNotFoundException("Envision lockfile not found.");
                }

                // The file holds the port as decimal text. Trim drops surrounding whitespace, so
                // "50051\r\n" parses as 50051; empty or non-numeric text throws and is logged
                // below.
                var content = await ReadLockFileAsync(lockFilePath, cancellationToken);

                if (!int.TryParse(content.Trim(), out var port))
                {
                    throw new FormatException($"Invalid port number in Envision lockfile: {content}");
                }

                // Loopback only. The channel is kept so that DisconnectAsync or a failed attempt
                // can dispose it.
                _channel = GrpcChannel.ForAddress($"http://127.0.0.1:{port}");
                _client = new SceneService.SceneServiceClient(_channel);

                // Protobuf string fields reject null, so missing metadata becomes empty strings; a
                // null metadata sends all five fields empty.
                var request = new ConnectionRequest
                {
                    CadName = metadata?.CadName ?? string.Empty,
                    CadVersion = metadata?.CadVersion ?? string.Empty,
                    EltadorVersion = metadata?.EltadorVersion ?? string.Empty,
                    DocumentName = metadata?.DocumentName ?? string.Empty,
                    DocumentFilePath = metadata?.DocumentFilePath ?? string.Empty
                };

                // A long-lived server stream: its first event answers the handshake and
                // MonitorConnectionAsync watches the later ones. It is not disposed here on
                // success because the monitor takes ownership of it. The caller's token cancels
                // only the wait for the handshake below, not the stream.
                var streamCall = _client.KeepConnectionAlive(request);

                // An empty stream skips straight to the InvalidOperationException below.
                if (await streamCall.ResponseStream.MoveNext(cancellationToken))
                {
                    var response = streamCall.ResponseStream.Current;

                    if (response.Type == ServerEvent.Types.EventType.ConnectionAccepted)
                    {
                        _logger.LogInformation("Connected to Envision live-link gRPC server");
                        _isConnected = true;
                        ConnectionStateChanged?.Invoke(this, true);

                        // Any previous monitor is cancelled first; it then sees its token
                        // cancelled and exits without reporting a loss.
                        _monitorCts?.Cancel();
                        _monitorCts?.Dispose();
                        _monitorCts = new();
                        // Fire-and-forget: the monitor reports only through state and
                        // ConnectionStateChanged, and it disposes streamCall.
                        _ = MonitorConnectionAsync(streamCall, _monitorCts.Token);
                        return;
                    }
                    else if (response.Type == ServerEvent.Types.EventType.ConnectionRejected)
                    {
                        throw new ConnectionRejectedException("Connection rejected by Envision.");
                    }
                    else if (response.Type == ServerEvent.Types.EventType.ConnectionRejectedByUser)
                    {
                        throw new ConnectionRejectedException("Connection rejected by user in Envision.");
                    }
                }

                // Reached when the stream ends before any event or the first event is of another
                // type; caught below like any other setup failure.
                throw new InvalidOperationException("Failed to receive connection acknowledgement from Envision.");
            }
            catch (Exception e) when (e is ConnectionRejectedException || e is OperationCanceledException)
            {
                // Rethrown unchanged after the half-built channel, with its stream, is dropped.
                _client = null;
                _channel?.Dispose();
                _channel = null;
                throw;
            }
            catch (Exception e)
            {
                _logger.LogInformation("Envision live-link server doesn't seem to be running or lockfile is unavailable. Synchronization with Envision is disabled");
                _logger.LogException(e);
                // Drops the half-built channel so that scene methods become no-ops and the next
                // ConnectAsync starts fresh.
                _client = null;
                _channel?.Dispose();
                _channel = null;

                // Ensure state sync if we were previously connected
                if (_isConnected)
                {
                    _isConnected = false;
                    ConnectionStateChanged?.Invoke(this, false);
                }
            }
        }

        /// <summary>
        /// Runs for the life of an accepted connection, and event types other than stop and
        /// rejection are ignored. DisconnectAsync is called before the event is raised, so handlers
        /// already see IsConnected false and no client. It also cancels this monitor's own token,
        /// which does no harm because the loop breaks next.
        /// </summary>
        private async Task MonitorConnectionAsync(AsyncServerStreamingCall<ServerEvent> streamCall, CancellationToken cancellationToken)
        {
            try
            {
                while (await streamCall.ResponseStream.MoveNext(cancellationToken))
                {
                    var response = streamCall.ResponseStream.Current;
                    if (response.Type == ServerEvent.Types.EventType.ServerStopping)
                    {
                        _logger.LogInformation("Envision: Server stopping event received.");
                        _isConnected = false;
                        _ = DisconnectAsync();
                        ConnectionStateChanged?.Invoke(this, false);
                        break;
                    }
                    else if (response.Type == ServerEvent.Types.EventType.ConnectionRejected || response.Type == ServerEvent.Types.EventType.ConnectionRejectedByUser)
                    {
                        _logger.LogInformation($"Envision: Connection rejected: {response.Type}");
                        _isConnected = false;
                        _ = DisconnectAsync();
                        ConnectionStateChanged?.Invoke(this, false);
                        break;
                    }
                }
            }
            catch (Exception e) when (e is RpcException || e is OperationCanceledException)
            {
                // A cancelled token means DisconnectAsync or a newer connection ended this monitor
                // on purpose, so no loss is reported; otherwise the stream failed while the link
                // was live.
                if (!cancellationToken.IsCancellationRequested)
                {
                    _logger.LogInformation("Envision: Connection lost: " + e.Message);
                    _isConnected = false;
                    _ = DisconnectAsync();
                    ConnectionStateChanged?.Invoke(this, false);
                }
            }
            finally
            {
                // The monitor owns the stream call and disposes it however the loop ends.
                streamCall.Dispose();
            }
        }

        /// <summary>
        /// Synchronous teardown behind a Task signature, and every step tolerates null, so repeated
        /// calls are harmless. Clearing _connectTask makes the next ConnectAsync start a new
        /// attempt.
        /// </summary>
        public Task DisconnectAsync()
        {
            _logger.LogInformation("Envision: Disconnect");
            _isConnected = false;
            _monitorCts?.Cancel();
            _monitorCts?.Dispose();
            _monitorCts = null;
            _channel?.Dispose();
            _channel = null;
            _client = null;
            _connectTask = null;
            return Task.CompletedTask;
        }

        public static async Task<string> ReadLockFileAsync(string path, CancellationToken cancellationToken)
        {
            // FileShare.ReadWrite lets the read succeed while another process still has the file
            // open for writing; the final true requests asynchronous I/O.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, true);
            using var reader = new StreamReader(stream);
            return await reader.ReadToEndAsync(cancellationToken);
        }

        public bool IsConnected => _isConnected;

        /// <summary>
        /// Only logs; nothing is sent to the server.
        /// </summary>
        public void ClearWorld()
        {
            _logger.LogInformation("Envision: Clearing world.");
        }

        /// <summary>
        /// Every scene method below follows one pattern. With no client (never connected, a failed
        /// attempt or after a disconnect) it returns without sending. Otherwise it makes a blocking
        /// unary call, which throws RpcException if the server answers with an error status, and it
        /// logs only after the call returns.
        /// </summary>
        public void AddModel(Model modelData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.AddModel(modelData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Adding model {modelData.PersistentId}.");
        }

        public void RemoveModel(string persistentId, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.RemoveModel(new RemoveModelRequest { PersistentId = persistentId }, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Removing model {persistentId}.");
        }

        public void AddMaterial(Material materialData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.AddMaterial(materialData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Adding material {materialData.PersistentId}.");
        }

        public void RemoveMaterial(string persistentId, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.RemoveMaterial(new RemoveMaterialRequest { PersistentId = persistentId }, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Removing material {persistentId}.");
        }

        public void AddModelInstance(Instance instanceData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.AddInstance(instanceData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Adding instance {instanceData.PersistentId} from model {instanceData.ModelId}.");
        }

        public void UpdateModelInstance(Instance instanceData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.UpdateInstance(instanceData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Updating instance {instanceData.PersistentId} from model {instanceData.ModelId}.");
        }

        public void RemoveModelInstance(string persistentId, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.RemoveInstance(new RemoveInstanceRequest { PersistentId = persistentId }, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Removing instance {persistentId}.");
        }

        public void AddLight(Light lightData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.AddLight(lightData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Adding light {lightData.PersistentId}.");
        }

        public void UpdateLight(Light lightData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.UpdateLight(lightData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Updating light {lightData.PersistentId}.");
        }

        public void RemoveLight(string persistentId, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.RemoveLight(new RemoveLightRequest { PersistentId = persistentId }, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Removing light {persistentId}.");
        }

        public void AddView(View viewData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.AddView(viewData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Adding view {viewData.Name}.");
        }

        public void UpdateView(View viewData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.UpdateView(viewData, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Updating view {viewData.Name}.");
        }

        /// <summary>
        /// The view name is sent in the PersistentId field, so views are keyed by name.
        /// </summary>
        public void RemoveView(string name, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.RemoveView(new RemoveViewRequest { PersistentId = name }, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Removing view {name}.");
        }

        public void ChangeDocument(string documentName, string documentFilePath, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.ChangeDocument(new ChangeDocumentRequest
            {
                DocumentName = documentName,
                DocumentFilePath = documentFilePath
            }, cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Changing document to {documentName} ({documentFilePath}).");
        }

        /// <summary>
        /// Camera and environment updates are sent without logging.
        /// </summary>
        public void UpdateLiveView(Camera cameraData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.UpdateLiveView(cameraData, cancellationToken: cancellationToken);
        }

        public void UpdateEnvironment(CyreLor.Environment environmentData, CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.UpdateEnvironment(environmentData, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// The request carries no data and serves only as a marker.
        /// </summary>
        public void InitialUpdateCompleted(CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.InitialUpdateCompleted(new InitialUpdateCompletedRequest(), cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Also an empty marker request, logged after the call returns.
        /// </summary>
        public void FinishUpdate(CancellationToken cancellationToken = default)
        {
            if (_client == null) return;
            _client.FinishUpdate(new FinishUpdateRequest(), cancellationToken: cancellationToken);
            _logger.LogInformation($"Envision: Send finish update.");
        }
    }
}
