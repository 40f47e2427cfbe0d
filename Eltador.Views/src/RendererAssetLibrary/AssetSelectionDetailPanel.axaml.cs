/*
 * Code-behind for a panel that shows selected asset groups from an AssetSelectionViewModel held in
 * DataContext. Routed command handlers check that the command parameter is an
 * AssetInstanceGroupViewModel and pass it to the matching view model method. Pointer and menu
 * handlers open a button's context menu, start editing a group on left-button release, and
 * suppress context requests.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.Views.RendererAssetLibrary
{
    public partial class AssetSelectionDetailPanel : UserControl
    {
        #region Event and Command IDs

        public static readonly RoutedCommand DeselectCommand = new RoutedCommand("Deselect");

        public static readonly RoutedCommand DeleteAllCommand = new RoutedCommand("DeleteAll");

        public static readonly RoutedCommand ResetToDefaultCommand = new RoutedCommand("ResetToDefault");

        #endregion

        /// <summary>
        /// This is a direct cast, so a DataContext of another type throws when a handler runs. The
        /// panel must be bound to an AssetSelectionViewModel before any command or click reaches
        /// it.
        /// </summary>
        private AssetSelectionViewModel ViewModel => (AssetSelectionViewModel)DataContext;

        public AssetSelectionDetailPanel()
        {
            InitializeComponent();
        }

        #region Commands

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any other parameter, including null, disables the command, which is what lets the
            // Executed handlers cast without checking.
            e.CanExecute = e.Parameter is AssetInstanceGroupViewModel;
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.Delete((AssetInstanceGroupViewModel)e.Parameter);
        }

        private void Deselect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is AssetInstanceGroupViewModel;
        }

        private void Deselect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.Deselect((AssetInstanceGroupViewModel)e.Parameter);
        }

        private void ResetToDefault_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reset is enabled only when the group is editable and reports customized assets. For
            // example, an editable group with AnyAssetsCustomized false leaves the command
            // disabled.
            e.CanExecute = e.Parameter is AssetInstanceGroupViewModel assetGroup && assetGroup.IsEditable && assetGroup.AnyAssetsCustomized;
        }

        private void ResetToDefault_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.ResetToDefault((AssetInstanceGroupViewModel)e.Parameter);
        }
        #endregion Commands

        private void MeatballMenu_Open(object sender, RoutedEventArgs e)
        {
            var button = (Control)sender;
            var contextMenu = button.ContextMenu;
            if (contextMenu is not null)
            {
                // Anchoring the menu to the clicked button places it beside that button rather
                // than at a default position.
                contextMenu.PlacementTarget = button;
                contextMenu.Open();
            }
        }

        private void VariantGroup_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            // Right and middle button releases return early here, so they never start editing a
            // group.
            if (e.InitialPressMouseButton != Avalonia.Input.MouseButton.Left)
            {
                return;
            }

            var variantGroup = ((Control)sender).DataContext as AssetInstanceGroupViewModel;
            ViewModel.EditGroup(variantGroup);
        }

        /// <summary>Without this handler, right-clicking on the panel will select the item under the mouse cursor.</summary>
        private void IgnoreContextRequested(object sender, ContextRequestedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
