using Eltador.AvaloniaTheme;

namespace Eltador.Gui.WindowManagement;

/// <summary>A window that opens where it was last closed, with its last size.</summary>
public partial class EltadorStoredStateWindow : EltadorWindow
{
    private readonly WindowStateStore? _store;

    public EltadorStoredStateWindow()
    {
    }

    public EltadorStoredStateWindow(WindowStateStore store)
    {
        _store = store;
        Opened += (_, _) => _store.Restore(this);
        Closing += (_, _) => _store.Save(this);
    }
}
