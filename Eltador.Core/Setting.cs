using Eltador.Settings.Styling;

namespace Eltador.EltadorSettings;

/// <summary>The settings, one nested record each, holding the setting's value.</summary>
public static partial class Setting
{
    public record Theme(ThemeOption Value);
}
