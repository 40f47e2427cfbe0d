/*
 * Creates the capture settings through the base class and ties width and height to the chosen
 * screenshot resolution: a preset locks both to the size the converter gives for it, while Custom
 * unlocks them. Changes to the resolution re-run that locking, and changes to width or height only
 * re-raise AspectRatio.
 */
using Eltador.BasicTypes;
using Eltador.EltadorSettings;
using Eltador.EltadorSettings.Converter;
using Eltador.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>
/// The capture page: the size of screenshots and videos (width and height editable for the custom
/// size only), image export options, video encoding and panorama size.
/// </summary>
public class CaptureSettingsViewModel : VisualSettingsViewModelBase
{
    /// <summary>Where screenshots go while no folder is chosen: the user's pictures folder.</summary>
    public static string ScreenshotAutoDefaultFolder { get; } = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) is { Length: > 0 } pictures
        ? pictures
        : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    public CaptureSettingsViewModel(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter)
        : base(settingsDataProvider, rendererSettingsSetter)
    {
        ScreenshotResolution = Create<Setting.ScreenshotResolution, ScreenshotResolution>();
        ScreenshotResolutionX = Create<Setting.ScreenshotResolutionX, uint>();
        ScreenshotResolutionY = Create<Setting.ScreenshotResolutionY, uint>();
        ScreenshotViewportAspectRatio = Create<Setting.ScreenshotViewportAspectRatio, bool>();
        // This setting and ApplyAlphaChannelDuringImageExport are the only ones here created with
        // an extra string argument, which is passed to the base class's Create.
        ExportBackgroundMask = Create<Setting.ExportBackgroundMask, bool>("r_screenshotLayered");
        ScreenshotDepthRange = Create<Setting.ScreenshotDepthRange, double>();
        ApplyAlphaChannelDuringImageExport = Create<Setting.ApplyAlphaChannelDuringImageExport, bool>("r_screenshotApplyAlphaMask");
        ScreenshotDefaultExtension = Create<Setting.ScreenshotDefaultExtension, string>();
        ScreenshotAutoFolder = Create<Setting.ScreenshotAutoFolder, string>();
        ScreenshotAutoFileNameEnabled = Create<Setting.ScreenshotAutoFileNameEnabled, bool>();
        RecordBitrateMode = Create<Setting.RecordBitrateMode, BitrateMode>();
        RecordFramesPerSecond = Create<Setting.RecordFramesPerSecond, uint>();
        PanoramaResolution = Create<Setting.PanoramaResolution, PanoramaResolution>();

        // The property name of the event is not checked, so any change reported by the resolution
        // setting re-runs the locking.
        ScreenshotResolution.PropertyChanged += (_, _) => OnScreenshotResolutionChanged();
        // AspectRatio divides as double: 1920 by 1080 gives about 1.778, and a height of 0 gives
        // infinity (or NaN when the width is also 0) rather than an exception.
        ScreenshotResolutionX.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(AspectRatio));
        ScreenshotResolutionY.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(AspectRatio));
        // Run once now so the lock state of width and height matches the stored resolution before
        // any change arrives.
        OnScreenshotResolutionChanged();
    }

    public ICurrentSingleSetting<ScreenshotResolution> ScreenshotResolution { get; }
    public ICurrentSingleSetting<uint> ScreenshotResolutionX { get; }
    public ICurrentSingleSetting<uint> ScreenshotResolutionY { get; }
    public ICurrentSingleSetting<bool> ScreenshotViewportAspectRatio { get; }
    public ICurrentSingleSetting<bool> ExportBackgroundMask { get; }
    public ICurrentSingleSetting<double> ScreenshotDepthRange { get; }
    public ICurrentSingleSetting<bool> ApplyAlphaChannelDuringImageExport { get; }
    public ICurrentSingleSetting<string> ScreenshotDefaultExtension { get; }
    public ICurrentSingleSetting<string> ScreenshotAutoFolder { get; }
    public ICurrentSingleSetting<bool> ScreenshotAutoFileNameEnabled { get; }
    public ICurrentSingleSetting<BitrateMode> RecordBitrateMode { get; }
    public ICurrentSingleSetting<uint> RecordFramesPerSecond { get; }
    public ICurrentSingleSetting<PanoramaResolution> PanoramaResolution { get; }

    /// <summary>Width divided by height of the capture size.</summary>
    public double AspectRatio => (double)ScreenshotResolutionX.ActiveValue / ScreenshotResolutionY.ActiveValue;

    /// <summary>Following the viewport's aspect only applies to the fixed widths (HD, Full HD, 4K UHD).</summary>
    public bool ScreenshotViewportAspectRatioIsVisible =>
        ScreenshotResolution.ActiveValue is BasicTypes.ScreenshotResolution.HD or BasicTypes.ScreenshotResolution.FullHD or BasicTypes.ScreenshotResolution.FourKUHD;

    private void OnScreenshotResolutionChanged()
    {
        // Only Custom leaves the fields editable; every other value locks them.
        var isCustom = ScreenshotResolution.ActiveValue == BasicTypes.ScreenshotResolution.Custom;
        // The converter gets the resolution together with the stored width and height and may
        // return no size, in which case both fields are given 0.
        var size = SettingsResolutionConverter.ConvertResolution(ScreenshotResolution.ActiveValue,
            ScreenshotResolutionX.SerializedValue, ScreenshotResolutionY.SerializedValue);
        ScreenshotResolutionX.SetLockedState(!isCustom, size?.Item1 ?? 0);
        ScreenshotResolutionY.SetLockedState(!isCustom, size?.Item2 ?? 0);
        // Both derived properties depend on the resolution, so they are refreshed even when width
        // and height did not change.
        RaisePropertyChanged(nameof(AspectRatio));
        RaisePropertyChanged(nameof(ScreenshotViewportAspectRatioIsVisible));
    }
}
