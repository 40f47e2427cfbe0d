namespace Eltador.EltadorSettings;

public interface ISettingsData
{
    ISetting<T> GetSetting<T>();
}
