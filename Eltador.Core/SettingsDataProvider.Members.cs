namespace Eltador.EltadorSettings;

public partial class SettingsDataProvider
{
    private EltadorSettingsData? _userSettingsData;

    /// <summary>The user's own settings (<see cref="Eltador.Settings.ModifiedSettings"/>), kept in UserSettings.json beside the general settings.</summary>
    public ISettingsData CurrentUserSettingsData
    {
        get
        {
            if (_userSettingsData is null)
            {
                _userSettingsData = new EltadorSettingsData();
                _userSettingsData.Load(Path.Combine(Path.GetDirectoryName(SettingsFilePath) ?? ".", "UserSettings.json"));
            }
            return _userSettingsData;
        }
    }
}
