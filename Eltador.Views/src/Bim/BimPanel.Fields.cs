using Avalonia.Controls;
using Eltador.ViewModels.Bim;

namespace Eltador.Views.Bim;

public partial class BimPanel : UserControl
{
    /// <summary>The panel's view model, resolved in the constructor.</summary>
    public BimPanelViewModel ViewModel { get; }
}
