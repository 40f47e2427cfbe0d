/*
 * Code-behind that turns view events into calls on the PaperModelViewModel held in DataContext.
 * The expander handler shows or hides the asset panels and sizes the expander. The checkbox
 * handler either begins a transaction or cancels the toggle. The custom, remove and clear
 * selection commands are enabled by IsSelectionEditable and then call the matching view model
 * method.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.PaperModel;

namespace Eltador.Views.Settings.Visual
{
    public partial class PaperModelSettings : UserControl
    {
        private void OnExpanderToggled(object? aSender , RoutedEventArgs aArgs)
        {
            bool visible = Expander.IsExpanded;

            AssetCategoryPanel.IsVisible   = visible;
            AssetSelectionPanel.IsVisible  = visible;

            if (!visible)
            {
                // When collapsed, Height and MaxHeight are both fixed at 40, so the expander keeps
                // that height whatever its content.
                Expander.Height    = 40;
                Expander.MaxHeight = 40;
            }
            else
            {
                // NaN restores automatic sizing and infinity lifts the cap, so the content sets
                // the height again.
                Expander.Height    = double.NaN;
                Expander.MaxHeight = double.PositiveInfinity;
            }
        }

        private void OnCheckBoxToggling(object? aSender , System.ComponentModel.CancelEventArgs aArgs)
        {
            var viewModel = DataContext as PaperModelViewModel;
            var checkBox  = aSender as Controls.CancelableCheckBox;
            // Without a view model or a cancelable checkbox sender, the toggle goes ahead with no
            // transaction.
            if (viewModel == null || checkBox == null)
            {
                return;
            }

            if (viewModel.IsFilterEditable)
            {
                viewModel.BeginTransaction();
            }
            else
            {
                // When the filter is not editable, cancelling keeps the checkbox in its current
                // state.
                aArgs.Cancel = true;
            }
        }

        private void OnCustomSelectionCanExecute(object? aSender , CanExecuteRoutedEventArgs aArgs)
        {
            // When DataContext is not the view model, the args are left unhandled.
            if (DataContext is not PaperModelViewModel viewModel)
            {
                return;
            }

            aArgs.CanExecute = viewModel.IsSelectionEditable;
            aArgs.Handled = true;
        }

        private void OnCustomSelectionExecute(object? aSender , ExecutedRoutedEventArgs aArgs)
        {
            if (DataContext is not PaperModelViewModel viewModel)
            {
                return;
            }

            // Waits for the result of OpenSelection, and enables custom selection only when it is
            // true. The command counts as handled either way.
            if (viewModel.OpenSelection().Result)
            {
                viewModel.EnableCustomSelection();
            }

            aArgs.Handled = true;
        }

        private void OnRemoveSelectionCanExecute(object? aSender , CanExecuteRoutedEventArgs aArgs)
        {
            if (DataContext is not PaperModelViewModel viewModel)
            {
                return;
            }

            // The parameter must be the item to remove, so any other parameter disables the
            // command.
            aArgs.CanExecute = viewModel.IsSelectionEditable && aArgs.Parameter is AssetSelectionItemViewModel;
            aArgs.Handled    = true;
        }

        private void OnRemoveSelectionExecute(object? aSender , ExecutedRoutedEventArgs aArgs)
        {
            if (DataContext is not PaperModelViewModel viewModel
             || aArgs.Parameter is not AssetSelectionItemViewModel selection)
            {
                return;
            }

            // The item's Selection is passed, not the item itself.
            viewModel.RemoveAssetsSelection(selection.Selection);

            aArgs.Handled = true;
        }

        private void OnClearSelectionCanExecute(object? aSender , CanExecuteRoutedEventArgs aArgs)
        {
            if (DataContext is not PaperModelViewModel viewModel)
            {
                return;
            }

            aArgs.CanExecute = viewModel.IsSelectionEditable;
            aArgs.Handled = true;
        }

        private void OnClearSelectionExecute(object? aSender , ExecutedRoutedEventArgs aArgs)
        {
            if (DataContext is not PaperModelViewModel viewModel)
            {
                return;
            }

            viewModel.ClearAssetsSelection();

            aArgs.Handled = true;
        }
    }
}
