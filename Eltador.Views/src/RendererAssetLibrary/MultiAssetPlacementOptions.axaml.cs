/*
 * Avalonia user control whose content is defined in its paired markup file.
 */
using Avalonia.Controls;

namespace Eltador.Views.RendererAssetLibrary;

public partial class MultiAssetPlacementOptions : UserControl
{
    public MultiAssetPlacementOptions()
    {
        // Builds the control tree from the paired .axaml markup; named children exist only
        // afterwards.
        InitializeComponent();
    }
}
