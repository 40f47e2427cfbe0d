/*
 * Creates the three setting properties from the current settings data once, in the constructor,
 * and passes AuralizationLogic through so bindings can check platform support next to the sound
 * settings.
 */
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.Settings.RendererWindow;

/// <summary>The renderer window kept over other windows, and the sound (where the renderer plays it).</summary>
public class PreferencesSettingsViewModel
{
    public PreferencesSettingsViewModel(ISettingsDataProvider settingsDataProvider, AuralizationLogic auralizationLogic)
    {
        var data = settingsDataProvider.CurrentSettingsData;
        // The logic is stored as given; the sound settings are created whether or not the platform
        // supports sound.
        AuralizationLogic = auralizationLogic;
        KeepEltadorWindowTopmost = data.CreateProperty<Setting.KeepEltadorWindowTopmost, bool>();
        IsAuralizationEnabled = data.CreateProperty<Setting.IsAuralizationEnabled, bool>();
        RenderSoundSources = data.CreateProperty<Setting.RenderSoundSources, bool>();
    }

    public AuralizationLogic AuralizationLogic { get; }

    public ICurrentSingleSetting<bool> KeepEltadorWindowTopmost { get; }

    public ICurrentSingleSetting<bool> IsAuralizationEnabled { get; }

    public ICurrentSingleSetting<bool> RenderSoundSources { get; }
}
