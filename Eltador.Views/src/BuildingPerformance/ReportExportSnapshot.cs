/*
 * Declares a boolean attached property that marks visual elements for the report export, with a
 * static getter and setter for use from markup or code.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance
{
    /// <summary>
    /// Defines an attached property to identify visual elements to process for the report export.
    /// </summary>
    public static class ReportExportSnapshot
    {
        /// <summary>
        /// The default is false, and the last argument makes the value inherited, so setting it on
        /// a container makes its descendants read true unless they set their own value.
        /// </summary>
        public static readonly AttachedProperty<bool> IsSnapshotProperty =
            AvaloniaProperty.RegisterAttached<Visual, bool>(
                "IsSnapshot",
                typeof(ReportExportSnapshot),
                false,
                true);

        public static bool GetIsSnapshot(Visual element)
        {
            return element.GetValue(IsSnapshotProperty);
        }

        public static void SetIsSnapshot(Visual element, bool value)
        {
            element.SetValue(IsSnapshotProperty, value);
        }
    }
}
