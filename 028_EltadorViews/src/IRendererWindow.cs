using Avalonia;

using Eltador.AvaloniaTheme;

namespace Eltador.Views
{
    public interface IRendererWindow
    {
        /// <summary>
        /// Geometry in screen pixels, not in device-independent units.
        /// </summary>
        PixelRect RendererScreenGeometry { get; }

        EltadorWindow Window { get; }
    }
}
