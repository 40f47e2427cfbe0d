/*
 * Code-behind for a transparency material editor: it exposes its DataContext as a typed view
 * model, clears that model's transmittance-opacity warning flag when the routed dismiss command
 * runs, and supplies the fixed transparency type choices.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;
using Eltador.Localization;

namespace Eltador.Views.Materials;

public partial class TransparencyMaterialEditor : UserControl
{
    public static readonly RoutedCommand DismissTransmittanceOpacityWarningCommand = new("DismissTransmittanceOpacityWarning", null);

    public Eltador.ViewModels.Materials.TransparencyMaterialViewModel ViewModel => (Eltador.ViewModels.Materials.TransparencyMaterialViewModel)DataContext;

    public TransparencyMaterialEditor()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Does nothing while DataContext is null, because casting null gives a null ViewModel.
    /// </summary>
    private void DismissTransmittanceOpacityWarningCommand_OnExecuted(object? sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel is not null)
        {
            ViewModel.ShowTransmittanceOpacityWarning = false;
        }
    }

    /// <summary>
    /// Static and read-only, so every editor instance shares one list; only the Transmittance entry
    /// passes true.
    /// </summary>
    public static readonly ReadOnlyCollection<ComboBoxEntry> TransparencyTypeEntries = new(new[]
    {
        new ComboBoxEntry(Eltador.Localization.MaterialEditor.Transparency_Type_Cutout, false, "Cutout"),
        new ComboBoxEntry(Eltador.Localization.MaterialEditor.Transparency_Type_Transmittance, true, "Transmittance"),
    });
}
