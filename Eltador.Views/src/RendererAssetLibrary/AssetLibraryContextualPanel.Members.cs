using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.Views.RendererAssetLibrary;

// The members of AssetLibraryContextualPanel its code-behind uses and does not declare: the view
// model, the placement commands and the named controls its InitializeComponent finds.
public partial class AssetLibraryContextualPanel
{
    private readonly AssetPlacementUiCommands _assetPlacementUiCommands;

    private AssetLibraryPanelViewModel ViewModel { get; }

    internal UserControl? AssetLibraryContextualPanelHost;
    internal Grid SingleAssetGrid = null!;
    internal UniformGrid ButtonsGrid = null!;
    internal MultiAssetPlacementControls MultiAssetPlacementControls = null!;
}
