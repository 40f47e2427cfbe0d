/*
 * Platform and UI helpers for views: reading the cursor position in screen pixels, closing open
 * popups and menus under a control, turning a file format into a file picker filter, and checking
 * for validation errors.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme.WindowsInterop;
using Eltador.MacInterop.AppKit;
using Eltador.ViewModels.Renderer;

namespace Eltador.Views;

public static class AvaloniaExtensions
{
    public static PixelPoint GetMouseScreenPosition(this WindowBase window)
    {
        if (OperatingSystem.IsWindows())
        {
            User32.POINT pt = default;
            User32.GetCursorPos(ref pt);
            return new PixelPoint(pt.X, pt.Y);
        }
        else if (OperatingSystem.IsMacOS())
        {
            // The native mouse location has a bottom-left origin, so Y is flipped against the
            // height of the window's screen to get a top-left coordinate.
            var nativePosition = Event.MouseLocation;
            return new PixelPoint((int) nativePosition.X,
                window.Screens.ScreenFromWindow(window)!.Bounds.Height - (int) nativePosition.Y);
        }
        else throw new PlatformNotSupportedException();
    }

    /// <summary>
    /// Closes all child popups, buttons with flyouts, context flyouts and context menus
    /// </summary>
    public static void ClosePopupElements(this Control control)
    {
        // ToList takes a snapshot first, so closing popups and menus cannot disturb the
        // enumeration of the visual tree.
        foreach (var child in control.GetVisualDescendants().OfType<Control>().ToList())
        {
            if (child is Popup p)
                p.Close();

            if (child is Button b)
                b.Flyout?.Hide();

            child.ContextMenu?.Close();

            child.ContextFlyout?.Hide();
        }
    }

    /// <summary>
    /// For example, extensions "png" and "jpg" become the patterns "*.png" and "*.jpg"; the Apple
    /// type and MIME type are always the generic image ones.
    /// </summary>
    public static FilePickerFileType ToFileType(this FileFormat fileFormat) =>
        new FilePickerFileType(fileFormat.Title)
        {
            Patterns = fileFormat.Extensions.Select(ext => "*." + ext).ToList(),
            AppleUniformTypeIdentifiers = ["public.image"],
            MimeTypes = ["image/*"]
        };

    /// <summary>
    /// Checks the control itself as well as its logical descendants.
    /// </summary>
    public static bool HasDataValidationErrors(this Control control) =>
        control.GetSelfAndLogicalDescendants().OfType<Control>().Any(child => DataValidationErrors.GetHasErrors(child));
}
