using Eltador.EltadorSettings;

namespace Eltador.ViewModels.Licensing;

/// <summary>Keeps the user's acceptance of the licence agreement in the general settings.</summary>
public partial class LicenseAcceptanceProvider(ISettingsDataProvider settingsDataProvider) : ILicenseAcceptanceProvider
{
    public bool IsLicenseAccepted
    {
        get => settingsDataProvider.CurrentSettingsData.GetValue<Setting.LicenseAccepted, bool>();
        set
        {
            settingsDataProvider.CurrentSettingsData.SetValue<Setting.LicenseAccepted, bool>(value);
            settingsDataProvider.SaveGeneralSettings();
        }
    }
}
