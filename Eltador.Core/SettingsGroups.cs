namespace Eltador.EltadorSettings;

/// <summary>The settings, by the group that saves and applies them together.</summary>
public static partial class SettingsGroups
{
    /// <summary>The settings of the rendered picture (a skybox's settings name only these).</summary>
    public static IReadOnlyList<Type> Visual { get; } = [typeof(Setting.SkyboxFile), .. VisualPageSettings];
}
