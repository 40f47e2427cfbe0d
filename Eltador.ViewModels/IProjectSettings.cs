namespace Eltador.ViewModels;

/// <summary>The user's per-installation choices the views remember between runs.</summary>
public partial interface IProjectSettings
{
    /// <summary>The folder last used by the file dialog of the given name, or null.</summary>
    string? GetLastUsedPath(string settingName);

    void SetLastUsedPath(string settingName, string? path);

    /// <summary>Whether leaving the light management offers going back to the CAD's default lights.</summary>
    bool LightPresetClosePromptEnabled { get; set; }

    void Save();
}
