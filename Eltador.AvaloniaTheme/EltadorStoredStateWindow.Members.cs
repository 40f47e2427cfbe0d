using Avalonia;

namespace Eltador.Gui.WindowManagement;

public partial class EltadorStoredStateWindow
{
    /// <summary>A window that opens at <paramref name="initialSize"/> until a size of its own was stored.</summary>
    public EltadorStoredStateWindow(WindowStateStore store, Size initialSize) : this(store)
    {
        Width = initialSize.Width;
        Height = initialSize.Height;
    }
}
