/*
 * Hosts a web view for a scene upload client and answers that client's requests. On load, a client
 * is created under a one-slot semaphore, the scene name is reported to it, a background loop reads
 * its events, and the web view navigates to the client's page. A Requested event triggers a
 * screenshot with temporarily overridden renderer settings and then a scene export; the
 * screenshots are moved into the export directory and that directory is reported as ready. Closing
 * the dialog, or a Cancelled event, stops the client. The semaphore serializes start and stop, and
 * the last event type is kept in _state so that stopping knows whether an upload is pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform;
using Chaos.CloudClient.Adapter.Client;
using Chaos.CloudClient.Adapter.Dto;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Standalone;
using Eltador.FileSystem;
using Eltador.Views.WebView;
using Autofac;
using static System.Text.Json.JsonSerializer;
using Eltador.Screenshot;
using Eltador.EltadorSettings;
using static Eltador.EltadorSettings.Setting;
using System.Collections.Immutable;
using Eltador.BasicTypes;
using Eltador.ViewModels;
using Eltador.Renderer;
using Eltador.RendererApi;
using static Eltador.RendererApi.EltadorAPI;
using Eltador.Versioning.Adapter;
using Eltador.Standalone;
using Eltador.ViewModels.Renderer;
using ScreenshotResolution = Eltador.BasicTypes.ScreenshotResolution;

namespace Eltador.Views.CloudCollaboration;
public partial class SceneUploadDialog : DialogWindow
{
    private readonly IDispatcher _dispatcher;
    private readonly ISettingsDataProvider _settingsDataProvider;
    private readonly IScreenshotExecutor _screenshotExecutor;
    private readonly IStandaloneExporter _standaloneExporter;
    private readonly IFileSystemProvider _fileSystemProvider;
    private readonly IRendererActiveDocumentObserver _rendererActiveDocumentObserver;
    private readonly IDeletionQueue _deletionQueue;
    private readonly ILogger _logger;
    private readonly ISceneUploadApiClientFactory _clientFactory;
    private readonly IWebView _webView;
    private readonly StandaloneExportState _standaloneExportState;
    private readonly Func<EltadorScene> _getScene;
    private readonly RendererSettingsSetter _rendererSettingsSetter;
    private readonly SceneDataExporter _sceneDataExporter;
    private readonly ImmutableDictionary<string, string> _requestHeaders;
    /// <summary>
    /// One slot, so StartClientAsync and StopClientAsync never run their bodies at the same time.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);
    private readonly ShellExecutor _shellExecutor;

    private CancellationTokenSource? _cancellationTokenSource;
    private ISceneUploadApiClient? _client;
    /// <summary>
    /// Type of the last received event, or null after a stop; it is read by StopClientAsync.
    /// </summary>
    private EventType? _state;

    private const string ScreenshotFileName = "scene";

    public SceneUploadDialog()
    {
        InitializeComponent();

        AvaloniaContext.Current.Resolve(out _dispatcher);
        AvaloniaContext.Current.Resolve(out _settingsDataProvider);
        AvaloniaContext.Current.Resolve(out _screenshotExecutor);
        AvaloniaContext.Current.Resolve(out _standaloneExporter);
        AvaloniaContext.Current.Resolve(out _fileSystemProvider);
        AvaloniaContext.Current.Resolve(out _rendererActiveDocumentObserver);
        AvaloniaContext.Current.Resolve(out _deletionQueue);
        AvaloniaContext.Current.Resolve(out _logger);
        AvaloniaContext.Current.Resolve(out _clientFactory);
        AvaloniaContext.Current.Resolve(out _standaloneExportState);
        AvaloniaContext.Current.Resolve(out _getScene);
        AvaloniaContext.Current.Resolve(out _rendererSettingsSetter);
        AvaloniaContext.Current.Resolve(out _sceneDataExporter);
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out IWebViewFactory webViewFactory);
        // Sent as extra headers on every navigation of the web view, asking the page for its light
        // theme.
        _requestHeaders = new Dictionary<string, string> { ["Preferred-Theme"] = "light" }.ToImmutableDictionary();

        // The offline HTML page read by GetErrorHtml is given to the web view as its error page.
        _webView = webViewFactory.CreateWebView(new()
        {
            ErrorHtml = GetErrorHtml(),
        });

        Content = _webView.Control;
    }

    private async void OnLoaded(object? sender, RoutedEventArgs e)
    {
        await StartClientAsync();
    }

    private async void OnClosed(object? sender, EventArgs e)
    {
        await StopClientAsync();
    }

    private async Task StartClientAsync()
    {
        _logger.LogInformation("Starting client...");

        await _semaphore.WaitAsync();

        try
        {
            _cancellationTokenSource = new();
            _client = await _clientFactory.CreateAsync(_cancellationTokenSource.Token);
            // Falls back to a fixed name when the observer has no active document source.
            string sceneName = _rendererActiveDocumentObserver.Source?.Name ?? "eltador-scene";
            await _client.ReportSettingsAsync(new(sceneName));
            // The event loop runs on the thread pool and is not awaited, so startup continues to
            // navigation. Events are handled one at a time in arrival order. Cancelling the token
            // source ends the stream with an RpcException that wraps OperationCanceledException,
            // and that exception is swallowed.
            _ = Task.Run(async () =>
            {
                try
                {
                    await foreach (EventResponse eventResponse in _client.GetEvents(_cancellationTokenSource.Token))
                    {
                        await HandleEventAsync(eventResponse, _cancellationTokenSource.Token);
                    }
                }
                catch (Grpc.Core.RpcException e) when (e.InnerException is OperationCanceledException) { }
            }, _cancellationTokenSource.Token);
            await _webView.NavigateAsync(_client.WebViewUri, _requestHeaders);

            _logger.LogInformation("Client started.");
        }
        catch (CloudClientNotFoundException cloudClientNotFoundException)
        {
            _logger.LogException(cloudClientNotFoundException);
            // The owner is captured before Close, because the message box shown afterwards needs a
            // parent window.
            var owner = (EltadorWindow)Owner!;
            Close();
            var notFoundText = new FlowingText
            {
                BaseText = Localization.Commands.CloudClient_NotFound_Error,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 460,
                Items =
                {
                    new InlineUIContainer(
                        new HyperlinkButton()
                        {
                            Content = ExternalLinks.CloudClientApp,
                            NavigateUri = new Uri(ExternalLinks.CloudClientApp),
                        })
                }
            };
            // Clicks on the download link are routed through the shell executor.
            notFoundText.InstallHyperlinkButtonUriNavigation(shellExecutor: _shellExecutor);
            await MessageBox.ShowAsync(owner, Localization.Miscellaneous.Generic_ErrorText,
                notFoundText,
                b =>
                    {
                        b.WithOkButton();
                    });
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
        finally
        {
            // Released in finally so that a later stop or restart is not blocked by a failed
            // start.
            _semaphore.Release();
        }
    }

    private async Task StopClientAsync()
    {
        _logger.LogInformation("Stopping client...");
        await _semaphore.WaitAsync();

        try
        {
            ISceneUploadApiClient? client = _client;
            if (client is not null)
            {
                // The upload is cancelled only when the last event was Requested, meaning an
                // export was started for the client. A failure while cancelling is logged so that
                // shutdown still finishes.
                if (_state == EventType.Requested)
                {
                    try
                    {
                        await client.CancelUploadAsync(_cancellationTokenSource!.Token);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex);
                    }
                }
                _state = null;
                // Swapping the field to null hands the token source to exactly this caller, which
                // cancels it and disposes it.
                CancellationTokenSource? cancellationTokenSource = Interlocked.Exchange(ref _cancellationTokenSource, null);
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
                await client.DisposeAsync();
                _logger.LogInformation("Client stopped.");
            }
        }
        finally
        {
            _semaphore?.Release();
        }
    }

    private async Task HandleEventAsync(EventResponse eventResponse, CancellationToken cancellationToken)
    {
        _logger.LogDebug($"---- << Received event {eventResponse.Type} with payload {Serialize(eventResponse.Payload)}");

        // The state is stored before the switch, so a stop arriving mid-export still sees
        // Requested.
        _state = eventResponse.Type;
        switch (_state)
        {
            case EventType.Requested:
                try
                {
                    // The screenshot comes first because MoveScreenshots needs both the screenshot
                    // file and the export directory.
                    string screenshotTempFile = await TakeScreenshotToTempFileAsync(cancellationToken);
                    string outputDir = await ExportSceneAsync(cancellationToken);

                    MoveScreenshots(screenshotTempFile, outputDir);

                    _logger.LogInformation("Uploading scene...");
                    await _client!.ReportExportReadyAsync(new(outputDir), cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // Any failure in screenshot, export or move is sent to the client as a fatal
                    // error carrying the exception message.
                    await _client!.ReportErrorAsync(new(ex.Message, SceneErrorSeverity.Fatal), cancellationToken);
                }
                break;
            case EventType.Cancelled:
                // A cancelled upload restarts with a fresh client: the old one is stopped, then
                // StartClientAsync is run on the UI thread.
                await StopClientAsync();
                await global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(StartClientAsync);
                break;
            case EventType.Cancelling:
                _logger.LogInformation($"Scene upload stopped.");
                break;
            case EventType.Completed:
                _logger.LogInformation($"Scene upload finished.");
                break;
            case EventType.Failed:
                // A failed upload closes the dialog through the dispatcher.
                await _dispatcher.InvokeAsync(Close, cancellationToken);
                break;
        }
    }
    private async Task<string> TakeScreenshotToTempFileAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Taking screenshots...");
        // Progress starts at 0. The screenshot covers 0–90, and the export reports 95 and then
        // 100.
        await _client!.ReportProgressAsync(new(0, string.Empty), cancellationToken);

        // The user's settings are read before the overrides so that the finally block can restore
        // them.
        ISetting<ExportBackgroundMask> screenshotLayeredSetting = _settingsDataProvider.CurrentSettingsData.GetSetting<ExportBackgroundMask>();
        ISetting<ScreenshotJsonExport> screenshotJsonExportSetting = _settingsDataProvider.CurrentSettingsData.GetSetting<ScreenshotJsonExport>();
        ISetting<ApplyAlphaChannelDuringImageExport> alphaChannelSetting = _settingsDataProvider.CurrentSettingsData.GetSetting<ApplyAlphaChannelDuringImageExport>();
        ICurrentSingleSetting<ScreenshotResolution> screenshotResolutionSetting = SettingsPropertyCreator.CreateProperty<Eltador.EltadorSettings.Setting.ScreenshotResolution, ScreenshotResolution>(_settingsDataProvider.CurrentSettingsData);
        ScreenshotResolution screenshotResolutionOriginalActiveValue = screenshotResolutionSetting.ActiveValue;

        try
        {
            // Overrides for the upload image: a single layer, no ID JSON, no alpha mask, 4.8K
            // resolution and raw HDR output. The raw HDR output produces the _raw.exr file that
            // MoveScreenshots expects.
            _rendererSettingsSetter.Set("r_screenshotLayered", false);
            _rendererSettingsSetter.Set("r_screenshotLayeredIdJsonExport", false);
            _rendererSettingsSetter.Set("r_screenshotApplyAlphaMask", false);
            screenshotResolutionSetting.ActiveValue = Eltador.BasicTypes.ScreenshotResolution.Resolution4_8K;
            _rendererSettingsSetter.Set("r_screenshotRawHdr", true);

            string screenshotTempFile = await _screenshotExecutor.TakeScreenshotToTempFileAsync(
                                            new EltadorCallbackProcProgress(progress =>
                                            {
                                                // The callback value is scaled into the 0–90 band;
                                                // for example, 0.5 gives (int)45.0 = 45.
                                                _client!.ReportProgressAsync(new((int)(progress * 90), string.Empty), cancellationToken);
                                            }),
                                            cancellationToken);

            _logger.LogInformation("Screenshots taken.");
            return screenshotTempFile;
        }
        finally
        {
            // Restored whether or not the screenshot succeeded. Raw HDR is switched off outright
            // rather than set back to a saved value.
            _rendererSettingsSetter.SetFromSetting("r_screenshotLayered", screenshotLayeredSetting.Value);
            _rendererSettingsSetter.SetFromSetting("r_screenshotLayeredIdJsonExport", screenshotJsonExportSetting.Value);
            _rendererSettingsSetter.SetFromSetting("r_screenshotApplyAlphaMask", alphaChannelSetting.Value);
            screenshotResolutionSetting.ActiveValue = screenshotResolutionOriginalActiveValue;
            _rendererSettingsSetter.Set("r_screenshotRawHdr", false);
        }
    }

    private async Task<string> ExportSceneAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Exporting scene...");
        // The sound-source setting is saved here so that the finally block can restore it after
        // the export hides sound sources.
        bool originalRenderSoundSources = _settingsDataProvider.CurrentSettingsData.GetValue<RenderSoundSources, bool>();
        try
        {
            // The export state is marked as non-web and started; it is stopped in finally on both
            // success and failure.
            _standaloneExportState.IsWebExport = false;
            _standaloneExportState.Start();

            // Scene updates are suppressed for the length of the export and resume when the using
            // block ends.
            using (await _getScene().BeginUpdateSuppressionAsync(cancellationToken))
            {
                _rendererSettingsSetter.Set("s_renderSoundSources", false);
                // The export writes into the exporter's TargetTempDir, and that same path is
                // returned as the output directory.
                _standaloneExporter.ExportScene("eltador-scene", StandaloneMode.ExportToWeb);
                await _client!.ReportProgressAsync(new(95, string.Empty), cancellationToken);

                // Scene data is written as SceneData.json beside the exported scene in the same
                // temporary directory.
                string sceneDataFilePath = Path.Combine(_standaloneExporter.TargetTempDir, "SceneData.json");
                await _sceneDataExporter.ExportSceneDataAsync(sceneDataFilePath);
                await _client!.ReportProgressAsync(new(100, string.Empty), cancellationToken);
                _logger.LogInformation("Scene exported.");
                return _standaloneExporter.TargetTempDir;
            }
        }
        finally
        {
            _rendererSettingsSetter.Set("s_renderSoundSources", originalRenderSoundSources);
            _standaloneExportState.Stop();

            // The temporary export directory is queued for deletion after both success and
            // failure, as long as it exists.
            if (_fileSystemProvider.DirectoryExists(_standaloneExporter.TargetTempDir))
            {
                _deletionQueue.AddDirectoryDeletion(_standaloneExporter.TargetTempDir);
            }
        }
    }

    /// <summary>
    /// Reads the offline page from the application's embedded assets into one string.
    /// </summary>
    private static string GetErrorHtml()
    {
        using Stream errorHtmlStream = AssetLoader.Open(new Uri("avares://Eltador.Views/Resources/CloudCollaborationOffline.html"));
        using StreamReader errorHtmlStreamReader = new(errorHtmlStream);
        return errorHtmlStreamReader.ReadToEnd();
    }

    /// <summary>
    /// Renames the screenshot pair to fixed names, then moves their whole folder under the export
    /// directory. For example, /t/x.png and /t/x_raw.exr become /t/scene.png and /t/scene.exr, and
    /// /t then moves to outputDir/CollaborationThumbnails.
    /// </summary>
    private static void MoveScreenshots(string screenshotFilePath, string outputDir)
    {
        string tempDir = Path.GetDirectoryName(screenshotFilePath)!;
        File.Move(screenshotFilePath, Path.Combine(tempDir, "scene.png"));
        File.Move(Path.Combine(tempDir, Path.GetFileNameWithoutExtension(screenshotFilePath) + "_raw.exr"), Path.Combine(tempDir, "scene.exr"));
        Directory.Move(tempDir, Path.Combine(outputDir, "CollaborationThumbnails"));
    }
}
