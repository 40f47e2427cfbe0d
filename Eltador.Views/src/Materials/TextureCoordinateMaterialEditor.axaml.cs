/*
 * Avalonia user control whose content is defined entirely in its paired markup.
 */
using Avalonia.Controls;

namespace Eltador.Views.Materials;

public partial class TextureCoordinateMaterialEditor : UserControl
{
    public TextureCoordinateMaterialEditor()
    {
        // Loads the markup; named child controls exist only after this call.
        InitializeComponent();
    }
}
