/*
 * Adapts fractional progress to whole-percent updates on a progress display, and pairs a cell
 * label and value with optional styles that override sheet defaults.
 */
using System;
using Eltador.Export.Xlsx;
using Eltador.Progress;

namespace Eltador.Views.BuildingPerformance;

public partial class ReportExportService
{
    private class ProgressForwarder : IProgress<double>
    {
        private IProgressInfo _progressInfo;

        public ProgressForwarder(IProgressInfo progressInfo)
        {
            _progressInfo = progressInfo;
        }

        public void Report(double value)
        {
            // Scales and truncates, so 0.456 becomes 45; the current title and text are passed
            // back unchanged.
            _progressInfo.SetProgress((int)(value * 100), _progressInfo.Title, _progressInfo.Text);
        }
    }

    readonly struct CellObject(string? label, object? value, XlsxStyle? labelStyle = null, XlsxStyle? valueStyle = null)
    {
        public string? Label { get; init; } = label;

        public object? Value { get; init; } = value;

        public XlsxStyle? LabelStyle { get; init; } = labelStyle;

        public XlsxStyle? ValueStyle { get; init; } = valueStyle;
    }
}
