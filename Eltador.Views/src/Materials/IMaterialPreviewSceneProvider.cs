/*
 * Starts a new material preview scene for a pixel size and skybox.
 */
using Avalonia;

using Eltador.ViewModels.Materials;

namespace Eltador.Views.Materials
{
    public interface IMaterialPreviewSceneProvider
    {
        IMaterialPreviewScene StartNewScene(PixelSize size, SkyboxProvider.Skybox skybox);
    }
}
