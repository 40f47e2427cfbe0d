using Eltador.Cad.Views;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>The renderer's camera and sun, which showing and editing a view move.</summary>
public interface IRendererViewCamera
{
    Camera Camera { get; }

    /// <summary>The sun the renderer shows; null while it follows the document's place and time.</summary>
    SunPosition? SunPosition { get; }

    void SetCamera(Camera camera);

    void SetSunPosition(SunPosition? sunPosition);
}
