/*
 * Avalonia user control code-behind whose constructor just loads the layout defined in its markup.
 */
using Avalonia.Controls;

namespace Eltador.Views.Materials;

public partial class GrassMaterialEditor : UserControl {
  public GrassMaterialEditor() {
    InitializeComponent();
  }
}
