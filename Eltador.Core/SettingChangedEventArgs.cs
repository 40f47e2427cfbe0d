namespace Eltador.EltadorSettings;

/// <summary>Tells which setting (its record type in <see cref="Setting"/>) got a new value.</summary>
public class SettingChangedEventArgs(Type settingType) : EventArgs
{
    public Type SettingType { get; } = settingType;
}
