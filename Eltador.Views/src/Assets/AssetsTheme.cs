/*
 * Builds the four translucent color effects for asset hover and selection. The constructor loads
 * the shared theme color resource once, reads four named colors from it, and stores them in
 * read-only properties.
 */
using System.Collections.Generic;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Eltador.RendererApi;
using Eltador.ViewModels.Assets;
using GlmSharp;

namespace Eltador.Views.Assets;

public class AssetsTheme : IAssetsTheme
{
    public AssetsTheme()
    {
        var resource = new ResourceInclude((Uri?)null)
        {
            Source = new("avares://Eltador.AvaloniaTheme/Themes/SharedColors.axaml")
        };
        HoverEffectDefault = ResourceColor(resource, "PrimaryOrangeColor");
        HoverEffectReadonly = ResourceColor(resource, "SilverColor");
        HoverEffectSelected = ResourceColor(resource, "OrangeGradientEndColor");
        SelectedEffect = ResourceColor(resource, "OrangeGradientStartColor");
    }

    private static ColorEffect ResourceColor(ResourceInclude resource, string key)
    {
        // The loaded resource is cast to a dictionary and indexed directly. A missing key or a
        // value that is not a Color throws here instead of giving a default.
        var color = (Color)((IDictionary<object, object?>)resource.Loaded!)[key]!;
        // Byte channels are scaled to the range 0 to 1, and alpha is fixed at 0.33. For example, R
        // 255 gives 1.0 and R 51 gives 0.2.
        return new ColorEffect
        {
            Color = new(color.R / 255f, color.G / 255f, color.B / 255f, 0.33f)
        };
    }

    public ColorEffect HoverEffectDefault { get; }
    public ColorEffect HoverEffectReadonly { get; }
    public ColorEffect HoverEffectSelected { get; }
    public ColorEffect SelectedEffect { get; }
}
