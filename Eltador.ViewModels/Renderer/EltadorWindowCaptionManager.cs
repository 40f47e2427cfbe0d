/*
 * Builds the window caption from two settings: the custom caption is shown only when it is enabled
 * and not blank, otherwise the default. A change to either setting announces BrandedCaption again.
 */
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.Renderer;

public class EltadorWindowCaptionManager : ObservableObject, IEltadorWindowCaptionManager
{
    public const string DefaultCaption = "Eltador";

    private readonly ICurrentSingleSetting<bool> _isCustomCaptionEnabled;
    private readonly ICurrentSingleSetting<string> _customCaption;

    public EltadorWindowCaptionManager(ISettingsDataProvider settingsDataProvider)
    {
        var data = settingsDataProvider.CurrentSettingsData;
        _isCustomCaptionEnabled = data.CreateProperty<Setting.CustomWindowCaptionEnabled, bool>();
        _customCaption = data.CreateProperty<Setting.CustomWindowCaption, string>();
        // Both settings feed the caption, so each change must raise it again, or bound views keep
        // the old title.
        _isCustomCaptionEnabled.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(BrandedCaption));
        _customCaption.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(BrandedCaption));
    }

    /// <summary>
    /// Enabled with a caption of "   " still gives "Eltador".
    /// </summary>
    public string BrandedCaption =>
        _isCustomCaptionEnabled.ActiveValue && !string.IsNullOrWhiteSpace(_customCaption.ActiveValue) ? _customCaption.ActiveValue : DefaultCaption;
}
