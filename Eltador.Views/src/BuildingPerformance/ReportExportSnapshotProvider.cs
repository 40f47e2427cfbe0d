/*
 * Renders selected controls of a report view to encoded image bytes, keyed by control name.
 * CreateSnapshots hosts the control in a themed off-screen window and lays it out at the requested
 * size. It then walks the control's logical descendants and captures each named control that
 * carries the ReportExport class, using CreateSnapshot. Initialize gives an uninitialized control
 * a first layout pass beforehand, and ApplyBackground can paint a brush onto each captured control
 * through reflection. The hosting window is torn down in every case, detaching the caller's
 * control again.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Media.Imaging;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance;
using System.IO;
using System.Reflection;

using AvaloniaControl = Avalonia.Controls.Control;
using AvaloniaWindow = Avalonia.Controls.Window;
using AvaloniaBrush = Avalonia.Media.IBrush;

namespace Eltador.Views.BuildingPerformance
{
    public class ReportExportSnapshotProvider : IReportExportSnapshotProvider
    {
        private readonly ILogger logger;

        public const string ReportExportClassName = "ReportExport";

        public ReportExportSnapshotProvider(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns an empty dictionary when no descendant qualifies, and a duplicate name
        /// overwrites the earlier snapshot. The dpi value is used for both axes, and 96 means one
        /// pixel per layout unit.
        /// </summary>
        public IDictionary<string, byte[]> CreateSnapshots(AvaloniaControl control, EltadorTheme eltadorTheme, Size size,
            AvaloniaBrush? background, double dpi = 96.0d)
        {
            // A control that was never initialized gets a measure and arrange pass in a throwaway
            // window before it is hosted in the themed one.
            if (!control.IsInitialized)
            {
                Initialize(control);
            }

            // The Decorator fixes the control's size to the requested width and height, and the
            // window applies the given theme.
            var snapshotWindow = new EltadorWindow
            {
                Content = new Decorator
                {
                    Child = control,
                    Width = size.Width,
                    Height = size.Height
                },
                EltadorTheme = eltadorTheme
            };

            // Measuring with infinite space lets the window take the Decorator's fixed size.
            // Arranging and updating layout then give descendants real Bounds, which the filter
            // below and CreateSnapshot depend on.
            snapshotWindow.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            snapshotWindow.Arrange(new Rect(snapshotWindow.DesiredSize));
            snapshotWindow.UpdateLayout();
            var result = new Dictionary<string, byte[]>();

            try
            {
                // GetLogicalDescendants excludes the root, so the passed control itself is never
                // captured. Each candidate needs a non-empty Name, which becomes the dictionary
                // key, as well as the ReportExport class.
                foreach (var c in ((ILogical)control).GetLogicalDescendants().OfType<AvaloniaControl>()
                    .Where(c => !string.IsNullOrEmpty(c.Name) && c.Classes.Contains(ReportExportClassName)))
                {
                    // A zero width or height would produce a zero-pixel bitmap, so such controls
                    // are logged and left out of the result.
                    if (c.Bounds.Width == 0 || c.Bounds.Height == 0)
                    {
                        this.logger.LogDebug($"'{c.Name}' has empty bounds, skipping snapshot.");
                        continue;
                    }

                    // The brush is set on the live control and is not restored after the export.
                    ApplyBackground(c, background);
                    var snapshot = CreateSnapshot(c, new Vector(dpi, dpi));
                    result[c.Name] = snapshot;
                    this.logger.LogInformation($"Created Snapshot '{c.Name}'");
                }

                return result;
            }
            catch (Exception exception)
            {
                this.logger.LogException(exception, "Failed to create snapshots.", LogLevel.Warning);
                // The exception is logged as a warning and rethrown unchanged, and the finally
                // block still runs.
                throw;
            }
            finally
            {
                ((Decorator)snapshotWindow.Content).Child = null;
                // With the Decorator's child already cleared, removing the content and closing the
                // window releases the temporary host so the caller's control has no parent left
                // from it.
                snapshotWindow.Content = null;
                snapshotWindow.Close();
            }
        }

        private static byte[] CreateSnapshot(AvaloniaControl control, Vector dpi)
        {
            // Only the X component of dpi drives scaling. For example, dpi 192 gives a factor of
            // 2, so a 100.5 by 40 control becomes 201 by 80 pixels; at 150 dpi a width of 100
            // becomes ceil(156.25) = 157.
            var dpiFactor = dpi.X / 96.0d;
            var scaledWidth = (int)Math.Ceiling(control.Bounds.Width * dpiFactor);
            var scaledHeight = (int)Math.Ceiling(control.Bounds.Height * dpiFactor);

            // The bitmap carries the dpi so rendering scales layout units up to the pixel size.
            // The bitmap and the stream are both disposed when the method returns.
            using var screenshot = new RenderTargetBitmap(new PixelSize(scaledWidth, scaledHeight), dpi);

            screenshot.Render(control);

            using var result = new MemoryStream();
            // The encoded image is written to memory and copied out as a byte array.
            screenshot.Save(result);
            return result.ToArray();
        }

        private static void Initialize(AvaloniaControl control)
        {
            // The temporary window only runs measure and arrange for the control, then detaches it
            // so the caller can host it again.
            var window = new AvaloniaWindow();
            window.Content = control;
            window.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            window.Arrange(new Rect(window.DesiredSize));
            window.Content = null;
            window.Close();
        }

        private static void ApplyBackground(AvaloniaControl control, AvaloniaBrush? background)
        {
            // A null brush leaves every control unchanged.
            if (background is null)
            {
                return;
            }

            var controlType = control.GetType();
            // Background is looked up by name at runtime, so any captured control type that
            // exposes a public Background can be painted, and those without one are skipped.
            PropertyInfo? backgroundProperty = controlType.GetProperty("Background");
            if (backgroundProperty is null)
            {
                return;
            }

            // The brush is assigned only when the property type can hold an IBrush, such as a
            // property typed IBrush or object. A property typed as a concrete brush class or an
            // unrelated type is left alone.
            if (backgroundProperty.PropertyType.IsAssignableFrom(typeof(AvaloniaBrush)))
            {
                backgroundProperty.SetValue(control, background);
            }
        }
    }
}
