/*
 * Keeps a window's licensed flag and license overlay in step with the current product session. A
 * subclass supplies CurrentSession and calls AttachToWindow, while session-change events, tied to
 * a weak subscription lifetime, lead to UpdateWindowProperties. That method snapshots a
 * LicenseState and, on the UI thread, either flips the window's IsWindowContentLicensed property
 * or reloads the snapshot into an overlay that is already shown. Changes to that property add or
 * remove LicenseOverlayControl instances in the window's overlay layer. A pending "acquiring
 * license" message box is remembered and closed once the session is Valid, but not before an 800
 * ms delay from its creation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;
using Chaos.Accounts.Services;
using Eltador.AvaloniaTheme;
using Eltador.License.Services;
using Eltador.License.Utils;
using Eltador.Localization;
using Eltador.Common;

namespace Eltador.Views.Licensing;

public abstract partial class WindowLicense : Disposable, IWindowLicense
{
    protected readonly IChaosSessionManager SessionManager;
    protected readonly IChaosAccountManager ChaosAccountManager;
    /// <summary>
    /// Owns the weak subscriptions to the session event and the window property, and Dispose ends
    /// them.
    /// </summary>
    protected readonly WeakSubscriptionLifetime WeakSubscriptionLifetime = new();
    /// <summary>
    /// The open acquiring-license box paired with the delay that must finish before it closes; null
    /// when none is pending.
    /// </summary>
    private (EltadorWindow Window, Task CloseTask)? _messageBox;
    private readonly ICgAuthInfoProvider _cgAuthInfoProvider;
    private readonly ILogger _logger;

    /// <summary>
    /// Latest snapshot from UpdateWindowProperties, null until the first update, and handed to each
    /// new overlay.
    /// </summary>
    private LicenseState? _currentLicenseState;

    // ReSharper disable once SuggestBaseTypeForParameterInConstructor
    protected WindowLicense(IChaosSessionManager sessionManager,
        ICgAuthInfoProvider cgAuthInfoProvider,
        IChaosAccountManager chaosAccountManager,
        Func<LicenseOverlayControl> overlayControlFactory,
        ILogger logger)
    {
        _cgAuthInfoProvider = cgAuthInfoProvider;
        SessionManager = sessionManager;
        ChaosAccountManager = chaosAccountManager;
        _overlayControlFactory = overlayControlFactory;
        _logger = logger;
        // The last lambda tells the weak handler how to detach from the event when
        // WeakSubscriptionLifetime ends.
        SessionManager.ProductSessionChanged +=
            WeakEventHandler.Build<ProductSessionChangedEventArgs>(
                OnLicenseSessionUpdated,
                WeakSubscriptionLifetime,
                h => SessionManager.ProductSessionChanged -= h);
    }

    public EltadorWindow? Window { get; private set; }

    public void ShowLicenseAcquiringWindow(EltadorWindow window, string title, Avalonia.Controls.Control? leftContent = null)
    {
        // Not awaited; CloseLicenseAcquiringBoxes below runs at once, so an already Valid session
        // closes a recorded box without waiting for another session change.
        MessageBox.ShowAsync(
            window,
            title,
            Eltador.Localization.Licensing.WindowLicense_StatusPending_Body,
            builder =>
            {
                // The delay starts when the box is built, so it stays visible for at least about
                // 800 ms.
                _messageBox = ((EltadorWindow)builder.Window, Task.Delay(800));
                builder.WithOkButton();
            },
            leftContent);
        CloseLicenseAcquiringBoxes();
    }

    protected abstract IProductSession? CurrentSession { get; }

    protected override void Dispose(bool disposing)
    {
        // Subscriptions are only torn down on explicit disposal.
        if (disposing)
        {
            WeakSubscriptionLifetime.Dispose();
        }
    }

    protected void AttachToWindow(EltadorWindow window)
    {
        Window = window;
        PropertyChangedWeakEventManager.AddHandler(
            window, Window_OnIsWindowContentLicensedPropertyChanged, WeakSubscriptionLifetime,
            EltadorWindow.IsWindowContentLicensedProperty.Name);
        // A refusal that came before the window was loaded shows its overlay once the window loads.
        window.Loaded += (_, _) =>
        {
            // Skipping when an overlay already exists avoids stacking a second one.
            if (OverlayLayer.GetOverlayLayer(window)?.Children.OfType<LicenseOverlayControl>().Any() != true)
            {
                Window_OnIsWindowContentLicensedPropertyChanged(window, new(EltadorWindow.IsWindowContentLicensedProperty.Name));
            }
        };
    }

    private void Window_OnIsWindowContentLicensedPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Changes before the window loads are ignored here and handled by the Loaded handler in
        // AttachToWindow.
        if (Window is not { IsLoaded: true } || OverlayLayer.GetOverlayLayer(Window) is not { } overlayLayer)
        {
            return;
        }

        if (!EltadorWindow.GetIsWindowContentLicensed(Window))
        {
            _logger.LogInformation($"{Window.GetType().Name} Show License Overlay");

            Window.ClosePopupElements();
            var licenseOverlayControl = _overlayControlFactory();
            // Windows with the LargeLicenseNotice style class get the large notice variant.
            licenseOverlayControl.LargeLicenseNotice = Window.Classes.Contains("LargeLicenseNotice");
            // The snapshot may still be null if no session update has happened yet.
            licenseOverlayControl.LoadState(_currentLicenseState);
            overlayLayer.Children.Add(licenseOverlayControl);

            // Cycling tab navigation keeps keyboard focus inside the overlay layer.
            KeyboardNavigation.SetTabNavigation(overlayLayer, KeyboardNavigationMode.Cycle);
        }
        else
        {
            _logger.LogInformation($"{Window.GetType().Name} Hide License Overlay");

            // Removes every overlay instance, duplicates included.
            overlayLayer.Children.RemoveAll(overlayLayer.Children.OfType<LicenseOverlayControl>());
        }
    }

    protected void UpdateWindowProperties(ProductSessionChangedEventArgs? e = null)
    {
        var url = _cgAuthInfoProvider.Settings?.Url;
        var oldLicenseState = _currentLicenseState;

        _currentLicenseState = new LicenseState
        {
            LicenseError = CurrentSession?.Error ?? ChaosLicenseError.Unknown,
            SessionState = CurrentSession?.State,
            AccountState = ChaosAccountManager.State,
            LicenseServerUri = url?.AbsoluteUri,
            SessionChangeReason = e?.Reason
        };

        if (Window is not null)
        {
            // The posted lambda reads _currentLicenseState when it runs, which may already be a
            // newer snapshot.
            Dispatcher.UIThread.Post(() =>
            {
                // Only Valid counts as licensed; any other state, or no session, shows the
                // overlay.
                var isLicensed = _currentLicenseState.SessionState == ProductSessionState.Valid;
                if (isLicensed != EltadorWindow.GetIsWindowContentLicensed(Window))
                {
                    // Setting the property fires the handler, which adds or removes overlays using
                    // the current snapshot.
                    EltadorWindow.SetIsWindowContentLicensed(Window, isLicensed);
                }
                else if (_currentLicenseState != oldLicenseState)
                {
                    // When the licensed flag is unchanged, a changed snapshot is pushed into the
                    // overlay that is already shown.
                    var licenseOverlayControl = OverlayLayer.GetOverlayLayer(Window)?
                        .Children.OfType<LicenseOverlayControl>().FirstOrDefault();
                    licenseOverlayControl?.LoadState(_currentLicenseState);
                }
            });
        }

        // Runs on every update so that a session turning Valid closes a pending box.
        CloseLicenseAcquiringBoxes();
    }

    private void CloseLicenseAcquiringBoxes()
    {
        if (CurrentSession is { State: ProductSessionState.Valid } && _messageBox is { } messageBox)
        {
            var (box, task) = _messageBox.Value;
            // Clearing the field first ensures each box is closed at most once.
            _messageBox = null;

            // The close waits for the delay, then is posted to the UI thread because the
            // continuation is not bound to it.
            task.ContinueWith(_ =>
            {
                Dispatcher.UIThread.Post(box.Close);
            });
        }
    }

    private void OnLicenseSessionUpdated(object? sender, ProductSessionChangedEventArgs e)
    {
        // Events for other sessions, or arriving while there is no current session, are ignored.
        if (CurrentSession is not null && e.Session == CurrentSession)
        {
            _logger.LogInformation($"{Window?.GetType().Name} License Session Updated. LicenseType: {e.Session.License?.Type}; Error: {e.Session.Error}; CurrentState: {e.CurrentState}; PreviousState: {e.PreviousState}; Reason: {e.Reason};");

            UpdateWindowProperties(e);
        }
    }
}
