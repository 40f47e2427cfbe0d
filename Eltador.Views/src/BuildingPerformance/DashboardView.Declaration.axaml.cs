using Avalonia;
using Avalonia.Controls;

namespace Eltador.Views.BuildingPerformance;

/// <summary>
/// Layout and the energy range and end-use templates live in DashboardView.axaml.
/// </summary>
public partial class DashboardView : UserControl
{
}
