/*
 * Avalonia user control whose constructor does nothing except load its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Eltador.Views.Materials;

public partial class IlluminationMaterialEditor : UserControl {
  public IlluminationMaterialEditor() {
    InitializeComponent();
  }
}
