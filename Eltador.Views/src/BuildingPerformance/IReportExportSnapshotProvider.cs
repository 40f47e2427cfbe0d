using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.BuildingPerformance;

/// <summary>
/// Renders the named controls marked with the ReportExport class inside a control to PNG images, for
/// the report export.
/// </summary>
public interface IReportExportSnapshotProvider
{
    IDictionary<string, byte[]> CreateSnapshots(Control control, EltadorTheme eltadorTheme, Size size, IBrush? background, double dpi = 96.0d);
}
