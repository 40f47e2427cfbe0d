/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Eltador.Views.BuildingPerformance;

public partial class DashboardView : UserControl
{
	public DashboardView()
	{
		InitializeComponent();
	}
}
