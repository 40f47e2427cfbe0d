/*
 * Window that hosts the web view. It resolves its communication handler and logger from the
 * current Autofac-backed context, builds the web view and a session over it, exposes that session,
 * and disposes the session when unloaded. License changes refresh the shown content. With the
 * debug variable set, developer tools open on load on macOS or on F11. Downloads from the page go
 * through a save-file picker.
 */
using System;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.Gui.WindowManagement;
using Eltador.Localization;
using Eltador.Views.Licensing;
using Eltador.Views.WebView;

namespace Eltador.Views.Veras;

[LicenseRequired]
public partial class VerasWindow : EltadorStoredStateWindow
{
    private readonly IVerasCommunicationHandler _communicationHandler;
    private readonly ILogger _logger;
    private readonly IWebView _webView;
    private readonly IVerasCommunicationSession _session;

    /// <summary>
    /// Passed to the base window as the initial size.
    /// </summary>
    private static readonly Size DefaultInitialSize = new(1130.0, 690.0);

    // Parameterless constructor for AvaloniaXamlLoader
    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", error: true)]
    public VerasWindow() : base(AvaloniaContext.Current.Resolve<WindowStateStore>(), DefaultInitialSize)
    {
        // Escape does not close this window.
        CloseOnEscape = false;
        AvaloniaContext.Current.Resolve(out _communicationHandler);
        AvaloniaContext.Current.Resolve(out _logger);
        InitializeComponent();
        // CreateWebView and CreateSession depend on the resolved handler, so the resolves come
        // first. The session then wraps the web view created just before it.
        _webView = _communicationHandler.CreateWebView(PickDownloadLocation);
        _session = _communicationHandler.CreateSession(_webView);
    }

    public IVerasCommunicationSession Session => _session;

    protected override void OnLoaded(RoutedEventArgs eventArgs)
    {
        base.OnLoaded(eventArgs);
        UpdateLicensedContent();

        if (EnvironmentVariables.VerasDebug && OperatingSystem.IsMacOS())
        {
            _webView.StartDevTools();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs eventArgs)
    {
        base.OnUnloaded(eventArgs);
        // Disposing unsubscribes the session from the web view, so messages that arrive after
        // unload raise no events.
        _session.Dispose();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs eventArgs)
    {
        base.OnPropertyChanged(eventArgs);

        if (eventArgs.Property == IsWindowContentLicensedProperty)
        {
            UpdateLicensedContent();
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);

        if (EnvironmentVariables.VerasDebug && e.Key == Key.F11)
        {
            _webView.StartDevTools();
        }
    }

    /// <summary>
    /// Returns immediately; the callback runs later, once the picker closes.
    /// </summary>
    private void PickDownloadLocation(string suggestedFileName, Action<string, bool> callback)
    {
        var saveOptions = new FilePickerSaveOptions
        {
            Title = Commands.TakeScreenshot_Save_Title,
            SuggestedFileName = suggestedFileName,
        };

        Dispatcher.UIThread.InvokeAsync(
            async () =>
            {
                var result = await StorageProvider.SaveFilePickerAsync(saveOptions);

                // The callback receives the local path, or "" if there is none, plus a flag that
                // is true only on cancel. Cancelling gives ("", true); a picked item without a
                // local path gives ("", false).
                callback(result?.TryGetLocalPath() ?? string.Empty, result == null);
            });
    }
}
