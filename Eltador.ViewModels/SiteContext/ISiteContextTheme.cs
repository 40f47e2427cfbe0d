using Eltador.RendererApi;

namespace Eltador.ViewModels.SiteContext;

/// <summary>The highlight colours of site-context items in the renderer.</summary>
public interface ISiteContextTheme
{
    ColorEffect HoverEffect { get; }

    ColorEffect HoverSelectedEffect { get; }

    ColorEffect SelectedEffect { get; }
}
