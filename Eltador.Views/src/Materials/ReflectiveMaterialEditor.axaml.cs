/*
 * Declares an Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Styling;
using Avalonia.Input;

namespace Eltador.Views.Materials
{
	public partial class ReflectiveMaterialEditor : UserControl
	{
		public ReflectiveMaterialEditor ( )
		{
			InitializeComponent ( );
		}
	}
}
