/*
 * Keeps the two acceptance checkboxes in fields and derives IsLicenseAccepted from both, while the
 * two usage-data choices are read from and written to the current settings data on each access.
 */
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.License;

/// <summary>
/// The licence acceptance dialog: both documents must be accepted; the usage-data choices of its
/// telemetry page are general settings.
/// </summary>
public partial class LicenseAcceptanceViewModel(ISettingsDataProvider settingsDataProvider) : ObservableObject
{
    private bool _isEulaAccepted;
    private bool _isGcppAccepted;

    public string HeaderMessage => Localization.Licensing.LicenseAcceptance_Body;

    public bool IsEulaAccepted
    {
        get => _isEulaAccepted;
        set
        {
            // SetProperty reports whether the value actually changed, so the combined flag is
            // re-announced only then.
            if (SetProperty(ref _isEulaAccepted, value))
            {
                RaisePropertyChanged(nameof(IsLicenseAccepted));
            }
        }
    }

    public bool IsGcppAccepted
    {
        get => _isGcppAccepted;
        set
        {
            if (SetProperty(ref _isGcppAccepted, value))
            {
                RaisePropertyChanged(nameof(IsLicenseAccepted));
            }
        }
    }

    public bool IsLicenseAccepted => IsEulaAccepted && IsGcppAccepted;

    public bool SendAnonymizedUsageData
    {
        get => settingsDataProvider.CurrentSettingsData.GetValue<Setting.SendAnonymizedUsageData, bool>();
        set
        {
            settingsDataProvider.CurrentSettingsData.SetValue<Setting.SendAnonymizedUsageData, bool>(value);
            // Turning anonymized data off also turns personalized data off through its own setter,
            // which writes the value and raises its own change; turning it on leaves personalized
            // as it was.
            if (!value)
            {
                SendPersonalizedUsageData = false;
            }
            RaisePropertyChanged();
        }
    }

    public bool SendPersonalizedUsageData
    {
        get => settingsDataProvider.CurrentSettingsData.GetValue<Setting.SendPersonalizedUsageData, bool>();
        set
        {
            settingsDataProvider.CurrentSettingsData.SetValue<Setting.SendPersonalizedUsageData, bool>(value);
            RaisePropertyChanged();
        }
    }
}
