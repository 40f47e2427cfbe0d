/*
 * Asks whether to replace an existing material, keep both or cancel. The returned bool says
 * whether to proceed, and KeepExistingMaterial says which of the two choices was made.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Extensions;
using Eltador.Localization;
using System.Threading.Tasks;

namespace Eltador.Views.Materials;

public partial class ReplaceExistingMaterialWindow : DialogWindow
{
    public bool KeepExistingMaterial { get; private set; } = false;

    public ReplaceExistingMaterialWindow()
    {
        InitializeComponent();
    }

    public async Task<bool> ShowDialogAsync(string materialName, Window owner)
    {
        // The localized body text, with the material name filled in, is bound as the DataContext.
        DataContext = string.Format(Eltador.Localization.MaterialEditor.ReplaceExistingMaterial_Body, materialName);
        Owner = owner;
        // Cancelling or closing the window gives false; KeepExistingMaterial only carries meaning
        // when true is returned.
        return await ShowDialog<bool?>(owner) is true;
    }

    private void Replace_Click(object sender, RoutedEventArgs e)
    {
        KeepExistingMaterial = false;
        Close(true);
    }

    private void KeepBoth_Click(object sender, RoutedEventArgs e)
    {
        KeepExistingMaterial = true;
        Close(true);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Close(false);
    }
}
