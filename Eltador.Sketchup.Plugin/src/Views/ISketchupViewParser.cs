/*
 * Declares converting a host camera, together with its view, into a common camera.
 */
using Eltador.Cad.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Views
{
    public interface ISketchupViewParser
    {
        Camera ParseCamera(ICamera camera, IView view);
    }
}
