/*
 * Avalonia user control whose constructor only loads the layout defined in its markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.RendererAssetLibrary;

public partial class MultiAssetPlacementOptionsWithoutBrush : UserControl
{
    public MultiAssetPlacementOptionsWithoutBrush()
    {
        InitializeComponent();
    }
}
