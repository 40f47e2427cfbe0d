namespace Eltador.Views.BuildingPerformance
{
	public partial class DashboardView
	{
	}
}
