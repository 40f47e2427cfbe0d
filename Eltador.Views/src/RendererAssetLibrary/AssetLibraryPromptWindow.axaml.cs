/*
 * Code-behind for a dialog window whose constructor loads the layout defined in its markup.
 */
using Avalonia.Controls;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.RendererAssetLibrary;

public partial class AssetLibraryPromptWindow : DialogWindow
{
	public AssetLibraryPromptWindow()
	{
		InitializeComponent();
	}
}
