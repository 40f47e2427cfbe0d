/*
 * Builds each setting property from the current settings data once, in the constructor, and wraps
 * the three file settings in SettingsWindowCustomFileData. Two change paths keep derived values
 * current: the overlay file's FilePath changes re-raise CustomOverlayUri, and the licence logic's
 * changes re-raise CustomizationEnabled, which is read from it each time.
 */
using System.ComponentModel;
using Eltador.EltadorSettings;
using Eltador.License;
using Eltador.ViewModels.Settings;

namespace Eltador.ViewModels.Settings.RendererWindow;

/// <summary>
/// The renderer window's own caption, icon, loading screen and overlay (with its anchor); a
/// commercial licence is needed to change them.
/// </summary>
public class CustomizationSettingsViewModel : ObservableObject
{
    private readonly ILicenseLogic _licenseLogic;

    public CustomizationSettingsViewModel(ISettingsDataProvider settingsDataProvider, ILicenseLogic licenseLogic)
    {
        _licenseLogic = licenseLogic;
        var data = settingsDataProvider.CurrentSettingsData;
        CustomWindowCaptionEnabled = data.CreateProperty<Setting.CustomWindowCaptionEnabled, bool>();
        CustomWindowCaption = data.CreateProperty<Setting.CustomWindowCaption, string>();
        CustomIconFile = new SettingsWindowCustomFileData(data.CreateProperty<Setting.CustomIconFile, string>());
        CustomLoadingScreenFile = new SettingsWindowCustomFileData(data.CreateProperty<Setting.CustomLoadingScreenFile, string>());
        CustomUiOverlayFile = new SettingsWindowCustomFileData(data.CreateProperty<Setting.CustomUiOverlayFile, string>());
        CustomUiOverlayAnchor = data.CreateProperty<Setting.CustomUiOverlayAnchor, int>();
        // CustomOverlayUri comes from ExistingFilePath, which raises no change of its own, so it
        // is refreshed from FilePath changes.
        CustomUiOverlayFile.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(SettingsWindowCustomFileData.FilePath))
            {
                RaisePropertyChanged(nameof(CustomOverlayUri));
            }
        };
        _licenseLogic.PropertyChanged += OnLicenseChanged;
    }

    /// <summary>
    /// Read on each access; OnLicenseChanged tells the bindings when to read it again.
    /// </summary>
    public bool CustomizationEnabled => _licenseLogic.IsCommercial;

    public ICurrentSingleSetting<bool> CustomWindowCaptionEnabled { get; }

    public ICurrentSingleSetting<string> CustomWindowCaption { get; }

    public SettingsWindowCustomFileData CustomIconFile { get; }

    public SettingsWindowCustomFileData CustomLoadingScreenFile { get; }

    public SettingsWindowCustomFileData CustomUiOverlayFile { get; }

    /// <summary>The overlay's <see cref="BasicTypes.AnchorPoint"/>, as its number.</summary>
    public ICurrentSingleSetting<int> CustomUiOverlayAnchor { get; }

    /// <summary>The overlay image shown in the preview, null without one.</summary>
    public string? CustomOverlayUri => CustomUiOverlayFile.ExistingFilePath;

    private void OnLicenseChanged(object? sender, PropertyChangedEventArgs e)
    {
        // A null or empty property name means all properties changed, so it is handled like an
        // IsCommercial change.
        if (e.PropertyName is null or "" or nameof(ILicenseLogic.IsCommercial))
        {
            RaisePropertyChanged(nameof(CustomizationEnabled));
        }
    }
}
