/*
 * Avalonia user control for image settings that exposes help texts for motion blur, lens flare,
 * bloom and vignette, choosing the macOS variant of each localized string when running on macOS.
 */
namespace Eltador.Views.Settings.Visual;

using System;
using Avalonia.Controls;
using Eltador.Localization;

public partial class ImageSettings : UserControl
{
    public ImageSettings()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each help text is picked once when the type is initialized, then returned unchanged for the
    /// rest of the process.
    /// </summary>
    public static string MotionBlurHelpText { get; } =
        OperatingSystem.IsMacOS() ? VisualSettings.Image_MotionBlur_HelpText_Mac : VisualSettings.Image_MotionBlur_HelpText;

    public static string ImageLensFlareHelpText { get; } =
        OperatingSystem.IsMacOS() ? VisualSettings.Image_LensFlare_HelpText_Mac : VisualSettings.Image_LensFlare_HelpText;

    public static string ImageBloomHelpText { get; } =
        OperatingSystem.IsMacOS() ? VisualSettings.Image_Bloom_HelpText_Mac : VisualSettings.Image_Bloom_HelpText;

    public static string VignetteHelpText { get; } =
        OperatingSystem.IsMacOS() ? VisualSettings.Image_Vignette_HelpText_Mac : VisualSettings.Image_Vignette_HelpText;
}
