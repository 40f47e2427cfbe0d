/*
 * Returns an existing or newly created window of type T.
 */
using Eltador.AvaloniaTheme;

namespace Eltador.Views
{
    public interface IWindowProvider<T> where T : EltadorWindow
    {
        T GetOrCreateWindow();
    }
}
