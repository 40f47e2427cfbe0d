// Stand-in for the renderer's handles of the site context (the native renderer draws and drags them):
// in the site-context mode, while its panel edits the placement, a drag on the surface moves the site context on
// the ground (Move) or turns it about the vertical axis through its place (Rotate), from the ground
// points under the pointer, into the placement being edited.
using Avalonia.Input;
using Eltador.SiteContext;
using Eltador.ViewModels;
using Eltador.ViewModels.SiteContext;
using GlmSharp;

namespace Eltador.RendererApi.StandIn;

public sealed class SiteContextDrag
{
    private readonly RendererSurface _surface;
    private readonly IApplicationState _applicationState;
    private readonly Lazy<SiteContextPanelViewModel> _panel;
    private readonly Lazy<ISiteContextController> _controller;
    private (dvec3 Start, SiteContextTransformation From)? _drag;

    /// <summary>The panel and its placement are taken in the site-context mode only, where the mode has made them.</summary>
    public SiteContextDrag(RendererSurface surface, IApplicationState applicationState, Lazy<SiteContextPanelViewModel> panel, Lazy<ISiteContextController> controller)
    {
        _surface = surface;
        _applicationState = applicationState;
        _panel = panel;
        _controller = controller;
        surface.PointerPressed += OnPointerPressed;
        surface.PointerMoved += OnPointerMoved;
        surface.PointerReleased += OnPointerReleased;
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (_applicationState.GuiMode == GuiMode.SiteContext && _panel.Value.IsEditModeEnabled && _surface.GroundPointAt(e.GetPosition(_surface)) is { } start)
        {
            _drag = (start, _controller.Value.PendingTransformation);
            _panel.Value.IsTranslating = true;
            e.Pointer.Capture(_surface);
        }
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (_drag is { } drag && _surface.GroundPointAt(e.GetPosition(_surface)) is { } point)
        {
            _controller.Value.PendingTransformation = Dragged(drag.From, drag.Start, point);
        }
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_drag is not null)
        {
            OnPointerMoved(sender, e);
            _drag = null;
            _panel.Value.IsTranslating = false;
            e.Pointer.Capture(null);
        }
    }

    /// <summary>
    /// The placement after a drag from one ground point to another (the renderer's space: x east, y up,
    /// z south): moved by their difference, or turned by the angle between them about the site's place.
    /// </summary>
    private SiteContextTransformation Dragged(SiteContextTransformation placement, dvec3 start, dvec3 end)
    {
        if (_panel.Value.ActiveTool == SiteContextInteractionTool.Translate)
        {
            return placement with { X = placement.X + end.x - start.x, Y = placement.Y - (end.z - start.z) };
        }
        double Bearing(dvec3 point) => Math.Atan2(-point.z - placement.Y, point.x - placement.X);
        return placement with { Rotation = placement.Rotation + (Bearing(end) - Bearing(start)) * 180 / Math.PI };
    }
}
