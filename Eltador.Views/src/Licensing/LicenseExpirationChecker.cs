/*
 * Shows the licensing dialog when the session's license expires within the next 14 days, and only
 * while the project setting for it is on. Each instance opens the dialog at most once. Calls that
 * return early leave the check open, so a later call can still show it.
 */
using System;
using Eltador.AvaloniaTheme;
using Eltador.License.Services;
using Eltador.ViewModels;

namespace Eltador.Views.Licensing;

public class LicenseExpirationChecker : ILicenseExpirationChecker
{
    private const int DaysNoticeInAdvance = 14;
    private readonly IProjectSettings _projectSettings;
    private readonly Time.IDateTimeProvider _dateTimeProvider;
    private readonly Func<LicensingWindow> _licensingWindowFactory;
    private readonly IDispatcher _dispatcher;
    private bool _checkPerformed;

    public LicenseExpirationChecker(IProjectSettings projectSettings, Time.IDateTimeProvider dateTimeProvider, Func<LicensingWindow> licensingWindowFactory, IDispatcher dispatcher)
    {
        _projectSettings = projectSettings;
        _dateTimeProvider = dateTimeProvider;
        _licensingWindowFactory = licensingWindowFactory;
        _dispatcher = dispatcher;
    }

    public void CheckLicenseExpiration(EltadorWindow window, IProductSession licenseSessionInfo)
    {
        if (_checkPerformed || !_projectSettings.ShowLicenseExpirationWindow)
            return;
        var expirationDate = licenseSessionInfo.License?.ExpirationDate;
        if (!expirationDate.HasValue)
            return;
        // Math.Max clamps an already expired license to 0, so it still falls under the threshold.
        // For example, a license that expired two days ago gives -2, which becomes 0 and is shown.
        var daysLeft = Math.Max(0, (expirationDate.Value - _dateTimeProvider.UtcNow).TotalDays);
        if (daysLeft > DaysNoticeInAdvance)
            return;
        // The dialog is queued on the dispatcher rather than awaited, so the flag is set as soon
        // as the call is queued.
        _dispatcher.InvokeAsync(() => _licensingWindowFactory().ShowDialogAsync(window));
        _checkPerformed = true;
    }
}
