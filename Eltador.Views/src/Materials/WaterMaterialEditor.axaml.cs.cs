/*
 * Avalonia user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using Avalonia;
using Avalonia.Controls;

namespace Eltador.Views.Materials;

public partial class WaterMaterialEditor : UserControl
{
    #region Constructors

    public WaterMaterialEditor()
    {
        InitializeComponent();
    }
    #endregion
}
