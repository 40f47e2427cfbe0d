using System;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.ViewModels.Settings.Visual;

namespace Eltador.Views.Settings.Visual;

/// <summary>
/// The visual settings: the document's presets beside the pages of the renderer's visual settings
/// (rendering, sky, atmosphere, image, capture). The settings are written to the settings file when
/// the window closes.
/// </summary>
public partial class VisualSettingsWindow : EltadorWindow
{
    private readonly ISettingsDataProvider _settingsDataProvider;

    public VisualSettingsWindow()
    {
        AvaloniaContext.Current.Resolve(out _settingsDataProvider);
        InitializeComponent();

        Rendering.DataContext = AvaloniaContext.Current.Resolve<RenderingSettingsViewModel>();
        Sky.DataContext = AvaloniaContext.Current.Resolve<SkySettingsViewModel>();
        Atmosphere.DataContext = AvaloniaContext.Current.Resolve<AtmosphereSettingsViewModel>();
        Image.DataContext = AvaloniaContext.Current.Resolve<ImageSettingsViewModel>();
        Capture.DataContext = AvaloniaContext.Current.Resolve<CaptureSettingsViewModel>();
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        _settingsDataProvider.SaveGeneralSettings();
    }
}
