using Eltador.EltadorSettings;

namespace Eltador.ViewModels.Renderer;

/// <summary>
/// What the renderer window shows while the renderer loads: the custom loading screen when its file
/// is there, else the product's logo.
/// </summary>
public class LoadingPanelViewModel : ObservableObject
{
    public const string ProductLogo = "avares://Eltador.AvaloniaTheme/Resources/eltador.ico";

    private readonly ICurrentSingleSetting<string> _loadingScreen;

    public LoadingPanelViewModel(ISettingsDataProvider settingsDataProvider)
    {
        _loadingScreen = settingsDataProvider.CurrentSettingsData.CreateProperty<Setting.CustomLoadingScreenFile, string>();
        _loadingScreen.PropertyChanged += (_, _) =>
        {
            RaisePropertyChanged(nameof(BackgroundPath));
            RaisePropertyChanged(nameof(ForegroundPath));
        };
    }

    public string? BackgroundPath =>
        !string.IsNullOrEmpty(_loadingScreen.ActiveValue) && File.Exists(_loadingScreen.ActiveValue) ? _loadingScreen.ActiveValue : null;

    public string? ForegroundPath => BackgroundPath is null ? ProductLogo : null;
}
