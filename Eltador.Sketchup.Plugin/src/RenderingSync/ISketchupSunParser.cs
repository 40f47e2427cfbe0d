/*
 * Declares reading the sun position either from a scene page or from the model itself.
 */
using Eltador.Cad.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface ISketchupSunParser
    {
        SunPosition ParseSunPosition(IPage page);
        SunPosition ParseSunPosition(IModel model);
    }
}
