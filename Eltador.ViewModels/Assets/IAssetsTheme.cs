using Eltador.RendererApi;

namespace Eltador.ViewModels.Assets;

/// <summary>The colours the renderer highlights hovered and selected assets with.</summary>
public interface IAssetsTheme
{
    ColorEffect HoverEffectDefault { get; }
    ColorEffect HoverEffectReadonly { get; }
    ColorEffect HoverEffectSelected { get; }
    ColorEffect SelectedEffect { get; }
}
