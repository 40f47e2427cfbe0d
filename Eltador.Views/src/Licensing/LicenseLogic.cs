/*
 * Mirrors the Eltador license session as observable flags for the UI: whether the license is
 * commercial or a trial, whether the buy button shows, and which features are available. The
 * constructor applies the current session if there is one, then subscribes to session changes.
 * Both paths go through Update, which recomputes every flag from one session. Every feature flag
 * is set to the same value, true when the license is commercial or a trial.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eltador.License;
using Eltador.License.Services;

namespace Eltador.Views.Licensing;

public class LicenseLogic : ObservableObject, ILicenseLogic
{
    private bool _isCommercial;

    private bool _isTrial;

    private bool _isBuyEltadorButtonVisible;

    private bool _isFeatureExeExportAvailable;

    private bool _isFeatureAiEnhancerAvailable;

    private bool _isFeatureVerasAvailable;

    private bool _isFeatureScreenshotAvailable;

    private bool _isFeatureVideoAvailable;

    private bool _isFeaturePanoramaAvailable;

    private bool _isFeatureWebStandaloneAvailable;

    public LicenseLogic(IChaosSessionManager chaosSessionManager)
    {
        // If no Eltador session exists yet, all flags stay false until the first change event
        // arrives.
        if (chaosSessionManager.TryGetLicenseSession(ProductId.Eltador, out var session))
        {
            Update(session);
        }

        // The handler is built with this instance and a delegate that removes it from the
        // manager's event, instead of being attached directly.
        chaosSessionManager.LicenseSessionChanged += WeakEventHandler.Build<LicenseSessionChangedEventArgs>(OnLicenseSessionChanged, this,
            handler => chaosSessionManager.LicenseSessionChanged -= handler);
    }

    public bool IsCommercial
    {
        get => _isCommercial;
        private set => SetProperty(ref _isCommercial, value);
    }

    public bool IsTrial
    {
        get => _isTrial;
        private set => SetProperty(ref _isTrial, value);
    }

    public bool IsBuyEltadorButtonVisible
    {
        get => _isBuyEltadorButtonVisible;
        private set => SetProperty(ref _isBuyEltadorButtonVisible, value);
    }

    public bool IsFeatureExeExportAvailable
    {
        get => _isFeatureExeExportAvailable;
        private set => SetProperty(ref _isFeatureExeExportAvailable, value);
    }

    public bool IsFeatureAiEnhancerAvailable
    {
        get => _isFeatureAiEnhancerAvailable;
        private set => SetProperty(ref _isFeatureAiEnhancerAvailable, value);
    }

    public bool IsFeatureVerasAvailable
    {
        get => _isFeatureVerasAvailable;
        private set => SetProperty(ref _isFeatureVerasAvailable, value);
    }

    public bool IsFeatureScreenshotAvailable
    {
        get => _isFeatureScreenshotAvailable;
        private set => SetProperty(ref _isFeatureScreenshotAvailable, value);
    }

    public bool IsFeatureVideoAvailable
    {
        get => _isFeatureVideoAvailable;
        private set => SetProperty(ref _isFeatureVideoAvailable, value);
    }

    public bool IsFeaturePanoramaAvailable
    {
        get => _isFeaturePanoramaAvailable;
        private set => SetProperty(ref _isFeaturePanoramaAvailable, value);
    }

    public bool IsFeatureWebStandaloneAvailable
    {
        get => _isFeatureWebStandaloneAvailable;
        private set => SetProperty(ref _isFeatureWebStandaloneAvailable, value);
    }

    private void OnLicenseSessionChanged(object? sender, LicenseSessionChangedEventArgs e)
    {
        // The manager raises this event for other products too, and those sessions are ignored
        // here.
        if (e.Session.ProductId == ProductId.Eltador)
        {
            Update(e.Session);
        }
    }

    private void Update(ILicenseSession session)
    {
        // A session with no license gives false for both IsCommercial and IsTrial, so every
        // feature flag below also ends up false.
        IsCommercial = session.License?.IsCommercial ?? false;
        IsTrial = session.License?.IsTrial ?? false;
        // This reads IsTrial, so it must stay after IsTrial is assigned. For example, an
        // authorized commercial non-trial license hides the button, while a trial or any error
        // other than Authorized shows it.
        IsBuyEltadorButtonVisible = IsTrial || session.Error != ChaosLicenseError.Authorized;

        // These read IsCommercial and IsTrial from the setters above, so they must run after those
        // assignments.
        IsFeatureExeExportAvailable = IsCommercial || IsTrial;
        IsFeatureAiEnhancerAvailable = IsCommercial || IsTrial;
        IsFeatureVerasAvailable = IsCommercial || IsTrial;
        IsFeatureScreenshotAvailable = IsCommercial || IsTrial;
        IsFeatureVideoAvailable = IsCommercial || IsTrial;
        IsFeaturePanoramaAvailable = IsCommercial || IsTrial;
        IsFeatureWebStandaloneAvailable = IsCommercial || IsTrial;
    }
}
