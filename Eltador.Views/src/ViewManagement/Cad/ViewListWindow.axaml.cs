using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Views;
using Eltador.ViewModels.ViewManagement;
using Eltador.ViewModels.ViewManagement.Cad;

namespace Eltador.Views.ViewManagement.Cad;

[SupportedOSPlatform("windows")]
public partial class ViewListWindow : EltadorWindow
{
    private readonly ViewListViewModel _viewModel;
    private bool _isClosing;

    public Func<Task<bool>> RendererAction { get; set; } = () => Task.FromResult(true);
    public ViewListWindow()
    {
        AvaloniaContext.Current.Resolve(out _viewModel);
        DataContext = _viewModel;
        InitializeComponent();

        // Without a hovered position, the popup is anchored at the origin of the virtual screen.
        var hoveredPosition = AvaloniaContext.Current.Resolve<OpenViewPanelRequestedEventArgs>().PositionOfHoveredElement ?? new WindowPositionOnVirtualScreen()
        {
            Left = 0,
            Top = 0,
            Width = 0,
            Height = 0
        };

        PositionAsPopup(hoveredPosition);

        // not using SystemColors directly would mean loosing transparency
        InnerBorder.BorderBrush = new SolidColorBrush(
            new Color(
                System.Drawing.SystemColors.WindowFrame.A,
                System.Drawing.SystemColors.WindowFrame.R,
                System.Drawing.SystemColors.WindowFrame.G,
                System.Drawing.SystemColors.WindowFrame.B),
            1);
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);

        _isClosing = true;
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        // The window is shown without activation, so it is activated here to take focus; losing
        // that focus then closes it.
        Activate();
    }

    private void ViewListWindow_OnDeactivated(object? sender, EventArgs e)
    {
        // close window when it loses focus
        // this can happen e.g. if the user clicks on the workspace while the popup is open
        if (!_isClosing)
        {
            // Posted to the dispatcher rather than closing from inside the deactivation handler.
            Dispatcher.UIThread.InvokeAsync(Close);
        }
    }

    private void PositionAsPopup(WindowPositionOnVirtualScreen hoveredElementPosition)
    {
        var positionOfHoveredElement = new Point(hoveredElementPosition.Left, hoveredElementPosition.Top + hoveredElementPosition.Height);
        // If no screen contains the point, the window keeps its default position and is never
        // clamped.
        var screen = ScreenHelper.ScreenFromPoint(new PixelPoint((int)positionOfHoveredElement.X, (int)positionOfHoveredElement.Y), Screens.All);
        if (screen == null)
        {
            return;
        }

        // The inner border sits 5 px inside the transparent outer border, so shift the window up
        // and left by that margin to put the visible edge exactly at the element's lower-left
        // corner.
        var offset = new Vector(InnerBorder.Margin.Left, InnerBorder.Margin.Top);
        positionOfHoveredElement = positionOfHoveredElement - offset;

        // while Opened and after Opened, the window size is not available
        // but also we do not need to adjust the window position to its final size since we are only concerned about the overflow of screen dimensions on the bottom-right

        // the positions points to exactly this
        //      |---------------------- empty space -----------------------|
        //  -----------------------------
        // | CAD Application \z-Drop-pos|
        // | \n                         |
        // | \n                         |
        // | \n                         |
        // ------------------------------

        Position = new PixelPoint((int)positionOfHoveredElement.X, (int)positionOfHoveredElement.Y);

        // Read back after setting Position so the checks use the position the platform actually
        // applied.
        var upperLeftCorner = this.PointToScreen(new Point());
        var scaledSize = PixelSize.FromSize(new Size(Width, Height), screen.Scaling);

        // if a CAD program's window is positioned in the middle of its display when the popup window opens
        if (upperLeftCorner.Y > screen.WorkingArea.Y + screen.WorkingArea.Height / 3)
        {
            // and if the lower border of the popup window is below the CAD program's lower border
            if (upperLeftCorner.Y + scaledSize.Height > screen.WorkingArea.Y + screen.WorkingArea.Height)
            {
                // Flips the popup above the hovered element: move up by the window's pixel height
                // and the element's height, then add back twice the top margin so the visible
                // border, not the transparent shadow margin, meets the element. Example at scaling
                // 1.5: 500 * 1.5 = 750 px up, plus 2 * 5 = 10 px back.
                Position = Position.WithY((int)(Position.Y - Height * screen.Scaling + 2 * InnerBorder.Margin.Top - hoveredElementPosition.Height));
            }
        }
        // if the Popup Windows reaches over the right edge of the screen
        if (upperLeftCorner.X + scaledSize.Width > screen.WorkingArea.X + screen.WorkingArea.Width)
        {
            // move it to the left such that the right border of the popup window is once again on the edge of the screen
            Position = Position.WithX((int)(Position.X - Width * screen.Scaling + 2 * InnerBorder.Margin.Left));
        }
    }

    private async void ListBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var selectedViewModel = e.AddedItems.OfType<ViewItemViewModel>().FirstOrDefault();
        // RendererAction runs before the view is selected; if it returns false, the selection is
        // not passed on. A deselection adds no items, so it never triggers the action.
        var shouldProceed = selectedViewModel is not null && await RendererAction();
        if (shouldProceed)
        {
            await _viewModel.SelectViewAsync(selectedViewModel!.View);
        }
    }
}
