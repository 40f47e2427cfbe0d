namespace Eltador.EltadorSettings;

public interface ISettingsDataProvider
{
    ISettingsData CurrentSettingsData { get; }
}
