/*
 * Code-behind for an Avalonia user control that holds no state and only loads its markup-defined
 * layout.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.Views.RendererAssetLibrary
{
	/// <summary>
	/// Interaction logic for AssetLibraryHeaderPanel.xaml
	/// </summary>
	public partial class AssetLibraryHeaderPanel : UserControl
	{
		public AssetLibraryHeaderPanel()
		{
			// Builds the child controls from the markup before the control is used.
			InitializeComponent();
		}
	}
}
