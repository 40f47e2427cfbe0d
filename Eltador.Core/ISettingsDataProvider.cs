namespace Eltador.EltadorSettings;

public partial interface ISettingsDataProvider
{
    ISettingsData CurrentSettingsData { get; }

    /// <summary>Writes the general settings to the settings file, so the next start reads them back.</summary>
    void SaveGeneralSettings();
}
