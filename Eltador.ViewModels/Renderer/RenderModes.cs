namespace Eltador.ViewModels.Renderer;

/// <summary>The render modes the rendering settings offer: each is a rendering style or an artistic mode.</summary>
public enum RenderModes
{
    NoMode,
    White,
    Polystyrol,
    LightView,
    Sketch,
    Watercolor,
}
