/*
 * Code-behind for the dashboard user control, whose content is built from its AXAML markup at
 * construction.
 */
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Controls;
using Eltador.AvaloniaTheme.Extensions;
using Eltador.Localization;
using Eltador.Settings;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
	public partial class DashboardView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Eltador.Views.BuildingPerformance.DashboardView" /> class.
		/// </summary>
		public DashboardView()
		{
			// Without this call the control shows nothing, since its content comes only from the
			// markup.
			InitializeComponent();
		}

		/// <summary>
		/// Load(this) fills this existing instance from its markup resource rather than creating a
		/// new object.
		/// </summary>
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
