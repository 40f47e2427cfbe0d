/*
 * Reads the product's licence session once, at construction; without a session or licence, IsTrial
 * and LicenseExpired stay false and DaysRemaining stays 0. DoNotShowAgain inverts the stored
 * project setting and saves it at once.
 */
using Eltador.License;
using Eltador.License.Services;
using Eltador.Time;

namespace Eltador.ViewModels.Licensing;

/// <summary>The trial and expiry dialog: the days left on the product's licence and "do not show again".</summary>
public partial class LicensingViewModel : ObservableObject
{
    private readonly IProjectSettings _projectSettings;

    public LicensingViewModel(IChaosSessionManager chaosSessionManager, IProjectSettings projectSettings, IDateTimeProvider dateTimeProvider)
    {
        _projectSettings = projectSettings;
        if (chaosSessionManager.TryGetLicenseSession(ProductId.Eltador, out var session) && session.License is { } license)
        {
            IsTrial = license.IsTrial;
            if (license.ExpirationDate is { } expirationDate)
            {
                // Partial days round up and past dates floor at 0: 1.2 days left gives 2, while
                // −3.5 gives −3 and then 0.
                DaysRemaining = Math.Max(0, (int)Math.Ceiling((expirationDate - dateTimeProvider.UtcNow).TotalDays));
                // An expiry exactly at the current time counts as expired, and DaysRemaining is 0
                // then.
                LicenseExpired = expirationDate <= dateTimeProvider.UtcNow;
            }
        }
    }

    public bool IsTrial { get; }

    public int DaysRemaining { get; }

    public bool LicenseExpired { get; }

    public bool DoNotShowAgain
    {
        get => !_projectSettings.ShowLicenseExpirationWindow;
        set
        {
            _projectSettings.ShowLicenseExpirationWindow = !value;
            _projectSettings.Save();
            RaisePropertyChanged();
        }
    }
}
