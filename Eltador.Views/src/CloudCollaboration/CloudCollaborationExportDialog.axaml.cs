/*
 * Hosts a web page for exporting a file to a cloud collaboration service inside a dialog window.
 * The constructor resolves its services, restores the saved window size, subscribes weakly to the
 * handler's events and builds the web view with a bundled offline page. SetInputAsync gives a file
 * to the page once the page reports Ready; before that it stores the file as pending, and the
 * Ready handler replays it. A keep-alive scope taken on the first input holds off application
 * shutdown until the upload ends or the window closes. A user close is cancelled and turned into
 * an exit request to the page, whose Exit event then closes the window for real and saves its
 * size.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using static Eltador.EltadorSettings.Setting;
using Eltador.Views.WebView;
using Eltador.Views.WebView.CloudCollaboration;
using Avalonia.Controls;
using Avalonia.Platform;
using System.IO;
using System.Threading.Tasks;
using Autofac;

namespace Eltador.Views.CloudCollaboration;

public partial class CloudCollaborationExportDialog : DialogWindow, IWeakSubscriptionLifetime
{
    public event EventHandler? Terminated;
    public event EventHandler<CloudCollaborationExportCompleteEventArgs>? UploadFinished;

    /// <summary>
    /// Reports topmost only while the shutdown manager has a shutdown requested.
    /// </summary>
    public override bool KeepTopmost => _shutdownManager.IsShutdownRequested;

    private readonly ICloudCollaborationCommunicationHandler _cloudCollaborationHandler;
    private readonly ShellExecutor _shellExecutor;
    private readonly IWebView _webView;
    private readonly ISettingsDataProvider _settingsDataProvider;
    private readonly IShutdownManager _shutdownManager;
    /// <summary>
    /// Non-null only while a shutdown hold is active, from the first SetInputAsync until the upload
    /// ends or the window closes.
    /// </summary>
    private IDisposable? _keepAliveScope;

    private string? _inputElementId;
    /// <summary>
    /// Null until the page's first state event, and again after RefreshAsync.
    /// </summary>
    private CloudCollaborationState? _cloudCollaborationState;
    /// <summary>
    /// Holds the newest file name that arrived before the page was Ready; a later call replaces an
    /// earlier one.
    /// </summary>
    private string? _pendingInput;
    private string? _input;
    /// <summary>
    /// Set by the page's Exit event so that OnClosing lets the next close through.
    /// </summary>
    private bool _exitRequested;

    public CloudCollaborationExportDialog()
    {
        InitializeComponent();

        AvaloniaContext.Current.Resolve(out _cloudCollaborationHandler);
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        AvaloniaContext.Current.Resolve(out _settingsDataProvider);
        AvaloniaContext.Current.Resolve(out _shutdownManager);

        double width = _settingsDataProvider.CurrentSettingsData.GetValue<CloudCollaborationExportDialogWidth, double>();
        double height = _settingsDataProvider.CurrentSettingsData.GetValue<CloudCollaborationExportDialogHeight, double>();

        // Clamps the saved size to the minimum, so a saved width of 0 with a MinWidth of 400 opens
        // at 400.
        Width = Math.Max(width, MinWidth);
        Height = Math.Max(height, MinHeight);

        // Each handler is tied to this dialog's lifetime, and the lambda is the matching
        // unsubscribe action.
        _cloudCollaborationHandler.StateChanged += WeakEventHandler.Build<CloudCollaborationStateChangedEventArgs>(
            WebView_StateChanged,
            this,
            h => _cloudCollaborationHandler.StateChanged -= h);
        _cloudCollaborationHandler.OpenExternalLink += WeakEventHandler.Build<OpenExternalLinkEventArgs>(WebView_OpenExternalLink,
            this,
            h => _cloudCollaborationHandler.OpenExternalLink -= h);
        _cloudCollaborationHandler.Exit += WeakEventHandler.Build(WebView_Exit,
            this,
            h => _cloudCollaborationHandler.Exit -= h);

        // The bundled offline HTML is passed to the handler along with creating the view.
        _webView = _cloudCollaborationHandler.CreateWebView(GetErrorHtml());
        Content = _webView.Control;
    }

    public async Task SetInputAsync(string fileName)
    {
        // Repeated calls reuse the existing hold instead of opening a second scope.
        if(_keepAliveScope == null)
        {
            _keepAliveScope = _shutdownManager.BeginKeepAliveScope(nameof(CloudCollaborationExportDialog) + "." + nameof(SetInputAsync));
        }
        if (_cloudCollaborationState == CloudCollaborationState.Ready)
        {
            _pendingInput = null;

            _input = fileName;
            // Uses the element id from the Ready event, or "image-drop" when that event gave none.
            await _webView.SetFileInputAsync(_inputElementId ?? "image-drop", new[] { _input });
        }
        else
        {
            _pendingInput = fileName;
        }
    }

    public async Task RefreshAsync()
    {
        _input = null;
        _pendingInput = null;

        await _cloudCollaborationHandler.ReloadPageAsync();

        // Cleared after the reload so later inputs queue as pending until the reloaded page
        // reports Ready again.
        _cloudCollaborationState = null;
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);

        // Only a WindowClosing close not yet approved by the page is cancelled; the page's Exit
        // event sets _exitRequested and calls Close, which then passes. Other close reasons are
        // never cancelled.
        bool isClosing = e.CloseReason == WindowCloseReason.WindowClosing && !_exitRequested;
        e.Cancel = isClosing;
        if (isClosing)
        {
            _cloudCollaborationHandler.RequestExitAsync();
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        Terminated?.Invoke(this, e);

        // These bounds are what the constructor reads back next time the dialog opens.
        _settingsDataProvider.CurrentSettingsData.SetValue<CloudCollaborationExportDialogWidth, double>(Bounds.Width);
        _settingsDataProvider.CurrentSettingsData.SetValue<CloudCollaborationExportDialogHeight, double>(Bounds.Height);
        _settingsDataProvider.SaveGeneralSettings();

        // Releases the hold when the window closes before an upload finished.
        _keepAliveScope?.Dispose();
        _keepAliveScope = null;
    }

    private void WebView_StateChanged(object? sender, CloudCollaborationStateChangedEventArgs e)
    {
        _cloudCollaborationState = e.State;

        switch (_cloudCollaborationState)
        {
            case CloudCollaborationState.Ready:
                _inputElementId = e.InputId;

                // Replays the queued file; with the state now Ready, SetInputAsync clears the
                // pending value and sends it.
                if (_pendingInput != null)
                {
                    SetInputAsync(_pendingInput);
                }
                break;
            case CloudCollaborationState.UploadComplete:
            case CloudCollaborationState.UploadCanceled:
            // All three terminal upload states share one path.
            case CloudCollaborationState.UploadFailed:
                // Releases the shutdown hold once the upload has ended, before notifying listeners.
                _keepAliveScope?.Dispose();
                _keepAliveScope = null;
                UploadFinished?.Invoke(this, new CloudCollaborationExportCompleteEventArgs(e.State));
                break;
        }
    }

    private void WebView_OpenExternalLink(object? sender, OpenExternalLinkEventArgs e)
    {
        // Opens the page's link through the shell executor by its absolute URI.
        _shellExecutor.Execute(e.Link.AbsoluteUri);
    }

    private void WebView_Exit(object? sender, EventArgs e)
    {
        _exitRequested = true;

        Close();
    }

    private static string GetErrorHtml()
    {
        // Reads the HTML from the Avalonia resource assets and returns it as one string.
        using var stream = AssetLoader.Open(new Uri("avares://Eltador.Views/Resources/CloudCollaborationOffline.html"));
        using var streamReader = new StreamReader(stream);

        return streamReader.ReadToEnd();
    }
}
