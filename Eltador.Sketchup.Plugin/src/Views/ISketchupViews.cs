/*
 * Extends the view list with a lookup of the view that belongs to a given scene page.
 */
using Eltador.Cad.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Views
{
    public interface ISketchupViews : ICadViews
    {
        ISketchupView Get(IPage page);
    }
}
