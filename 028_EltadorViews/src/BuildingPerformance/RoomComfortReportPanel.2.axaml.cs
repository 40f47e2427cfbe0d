using Avalonia.Controls;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomComfortReportPanel : UserControl
{
}
