/*
 * UserControl whose constructor only registers the panel's code-built resources.
 */
using Avalonia.Controls;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomComfortReportPanel : UserControl
{
    public RoomComfortReportPanel()
    {
        AddResources();
    }
}
