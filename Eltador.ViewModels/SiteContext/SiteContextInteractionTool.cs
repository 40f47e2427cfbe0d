namespace Eltador.SiteContext;

/// <summary>How a drag in the renderer moves the selected site-context items.</summary>
public enum SiteContextInteractionTool
{
    Translate,
    Rotate,
}
