namespace Eltador.EltadorSettings;

/// <summary>Makes a handle on one setting of a settings data.</summary>
public static class SettingsPropertyCreator
{
    public static ICurrentSingleSetting<TValue> CreateProperty<TSetting, TValue>(ISettingsData settingsData) =>
        settingsData.CreateProperty<TSetting, TValue>();
}
