#nullable enable

using Eltador.AvaloniaTheme;

namespace Eltador.Views.RendererAssetLibrary
{
    /// <summary>
    /// Base class for <see cref="RendererAssetLibraryPanel"/> and <see cref="RendererDboLibraryPanel"/>.
    /// </summary>
    public abstract partial class AssetLibraryPanelBase
    {
        /// <summary>
        /// A routed command shared by all derived panels; its handlers are bound elsewhere.
        /// </summary>
        public static readonly RoutedCommand VariantMultiSelectionCommand = new RoutedCommand("VariantMultiSelection");
    }
}
