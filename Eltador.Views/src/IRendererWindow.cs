using Avalonia;
using Avalonia.Controls;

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

        /// <summary>
        /// The area the renderer draws in; toasts over the renderer follow its size.
        /// </summary>
        Control RendererPanel { get; }
    }
}
