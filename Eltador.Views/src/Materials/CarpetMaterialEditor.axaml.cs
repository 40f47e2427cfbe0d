/*
 * Avalonia user control whose constructor builds its visual tree from its markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;


namespace Eltador.Views.Materials
{
	public partial class CarpetMaterialEditor
		: UserControl
	{
		public CarpetMaterialEditor()
		{
			InitializeComponent();
		}
	}
}
