using System;
using Avalonia.Controls;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.Bim;
using Eltador.Localization;

namespace Eltador.Views.Bim;

/// <summary>
/// A panel for the BIM view of Modus
/// </summary>
public partial class BimPanel : UserControl
{
    /// <summary>
    /// Constructor for the Modus/BIM panel
    /// </summary>
    public BimPanel()
    {
        InitializeComponent();
        AvaloniaContext.Current.Resolve(out BimPanelViewModel vm);
        DataContext = ViewModel = vm;
        // Subscribes so selection failures raised by the view model surface as a warning here.
        vm.SelectionError += HandleSelectionError;
    }

    /// <summary>
    /// Shows a warning when a selection cannot be processed
    /// </summary>
    private void HandleSelectionError(Exception ex)
    {
        // Falls back to a generic error body naming the panel title when the exception carries no
        // user-friendly message, so the warning never shows an empty text.
        var message = ex.GetUserFriendlyMessage() ?? string.Format(Miscellaneous.Generic_OperationError_Body, Localization.Bim.ModusTitle);

        // The dialog is not awaited, so the error handler returns at once and does not block the
        // raiser.
        _ = MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Localization.Bim.ModusTitle, message,
            b => b.WithOkButton(), MessageBox.WarningIcon);
    }
}
