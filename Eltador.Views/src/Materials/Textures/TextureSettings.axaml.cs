/*
 * User control whose button click raises one shared static command, passing the control's data
 * context so other code can act on the bound texture settings.
 */
using System.CodeDom.Compiler;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Materials.Textures;
using Eltador.Cad.Materials;

namespace Eltador.Views.Materials.Textures;

public partial class TextureSettings : UserControl
{
    public static readonly RoutedCommand SetTextureCommand = new RoutedCommand("SetTexture", null);

    public TextureSettings() {
        InitializeComponent();
    }

    #region Event Handling

    private void SetTextureButton_Click(object sender, RoutedEventArgs e) {
        // DataContext is read at click time, so the command receives whatever is bound then, which
        // may be null.
        SetTextureCommand.Execute(DataContext, this);
    }
    #endregion
}
