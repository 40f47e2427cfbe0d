/*
 * Code-behind for an Avalonia user control whose content comes from markup.
 */
using Avalonia.Controls;

namespace Eltador.Views.Materials;

public partial class AlbedoMaterialEditor : UserControl
{
    public AlbedoMaterialEditor()
    {
        // Builds the markup-defined content; skipping it leaves the control empty.
        InitializeComponent();
    }
}
