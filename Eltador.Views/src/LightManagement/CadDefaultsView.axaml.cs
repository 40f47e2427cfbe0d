/*
 * Avalonia user control whose constructor loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Eltador.Views.LightManagement;

public partial class CadDefaultsView : UserControl
{
	public CadDefaultsView()
	{
		// Without this call the view shows nothing from its markup.
		this.InitializeComponent();
	}
}
