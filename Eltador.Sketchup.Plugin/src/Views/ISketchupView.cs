/*
 * Declares a view that may be tied to a scene page and that offers an access check.
 */
using Eltador.Cad.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Views
{
    public interface ISketchupView : ICadView
    {
        IPage? Page { get; }
        void VerifyAccess();
    }
}
