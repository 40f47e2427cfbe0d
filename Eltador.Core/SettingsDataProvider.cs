namespace Eltador.EltadorSettings;

/// <summary>
/// Holds the current settings and keeps them in a plain settings file (JSON): read when it is made,
/// written by <see cref="SaveGeneralSettings"/>. The file lies in the user's application data folder,
/// or where ELTADOR_SETTINGS_FILE points.
/// </summary>
public partial class SettingsDataProvider : ISettingsDataProvider
{
    private readonly EltadorSettingsData _settingsData = new();

    public SettingsDataProvider() : this(DefaultSettingsFilePath)
    {
    }

    public SettingsDataProvider(string settingsFilePath)
    {
        SettingsFilePath = settingsFilePath;
        _settingsData.Load(settingsFilePath);
    }

    public static string DefaultSettingsFilePath =>
        Environment.GetEnvironmentVariable("ELTADOR_SETTINGS_FILE") is { Length: > 0 } path
            ? path
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Eltador", "GeneralSettings.json");

    public string SettingsFilePath { get; }

    public ISettingsData CurrentSettingsData => _settingsData;

    public void SaveGeneralSettings() => _settingsData.Save(SettingsFilePath);
}
