/*
 * Views (the host's scenes) with their cameras, sun positions and section planes.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using GlmSharp;

namespace Eltador.Cad.Views;

public interface ICadView
{
    ICadDocument Document { get; }
    string Name { get; }
    Task<ViewProperty[]> GetLockedPropertiesAsync();
    Task<(ViewProperty Property, ViewPropertySetResult Result)[]> SetAsync(ViewProperties viewProperties);
    Task<Camera> GetCameraAsync();
    Task<SunPosition> GetSunPositionAsync();
    Task<ViewSectionPlanes> GetViewSectionPlanesAsync();
    Task<IFlatWorldHandle> ExportWorldAsync(IExportProgress exportProgress);
}

public interface ICadViews
{
    Task<ICadView[]> GetAllViewsAsync(ICadDocument document);
    Task<bool> CanCreateViewAsync(ICadDocument document, ProjectionState projectionState);
    Task CreateViewAsync(ViewportSnapshot viewportSnapshot, string viewName);
    Task<ViewNameValidationResult> ValidateViewNameAsync(string name);
    event EventHandler<ViewAddedEventArgs> ViewAdded;
    event EventHandler<ViewRemovedEventArgs> ViewRemoved;
    event EventHandler<ViewChangedEventArgs> ViewChanged;
    event EventHandler<OpenViewPanelRequestedEventArgs> OpenViewPanelRequested;
}

/// <summary>A camera in metres, Y up; Orientation turns the camera's axes into the world's.</summary>
public abstract record Camera
{
    public dvec3 Position { get; init; }
    public dquat Orientation { get; init; }
}

public record PerspectiveCamera : Camera
{
    public FieldOfView FieldOfView { get; init; } = new();
    public double? AspectRatio { get; init; }
    public bool IsTwoPointPerspective { get; init; }
}

public record OrthogonalCamera : Camera
{
    /// <summary>left, right, bottom, top in metres.</summary>
    public vec4 OrthoWindow { get; init; }
}

public record FieldOfView
{
    /// <summary>In radians.</summary>
    public double Angle { get; init; }
    public FieldOfViewOrientation Orientation { get; init; }
}

public enum FieldOfViewOrientation
{
    Horizontal,
    Vertical,
    HorizontalFovIsPhysicalDistance,
    VerticalFovIsPhysicalDistance,
}

public abstract record SunPosition;

/// <summary>The sun of a place on earth at a local time.</summary>
public record PlaceAndTimeSunPosition : SunPosition
{
    public GeoLocation GeoLocation { get; init; }
    public DateTimeOffset LocalTime { get; init; }
}

/// <summary>A sun given by its direction, in radians.</summary>
public record ExplicitSunPosition : SunPosition
{
    public double Azimuth { get; init; }
    public double Altitude { get; init; }
}

/// <summary>A place on earth in degrees, with the angle of north.</summary>
public readonly record struct GeoLocation(double Latitude, double Longitude, double NorthAngle = 0);

public enum ViewProperty
{
    Name,
    CameraProjection,
    CameraOrientation,
    SunPosition,
}

public enum ViewPropertySetResult
{
    Success,
    Error,
    NotSupported,
}

public record ViewProperties
{
    public string? Name { get; init; }
    public Camera? Camera { get; init; }
    public SunPosition? SunPosition { get; init; }
}

/// <summary>The section planes of a view: none, or the planes as (normal, distance).</summary>
public record ViewSectionPlanes
{
    public static ViewSectionPlanes NoAssociatedSectionPlanes { get; } = new();

    public dvec4[]? SectionPlanes { get; private init; }

    public static ViewSectionPlanes CreateFromSectionPlanes(params dvec4[] sectionPlanes) => new() { SectionPlanes = sectionPlanes };
}

public record ViewportSnapshot
{
    public ICadDocument Document { get; init; } = null!;
    public Camera Camera { get; init; } = null!;
    public SunPosition? SunPosition { get; init; }
}

public enum ProjectionState
{
    Perspective,
    Orthogonal,
}

public record ViewNameValidationResult
{
    public bool IsNameValid { get; init; }
    public string? ErrorMessage { get; init; }
}

public class ViewAddedEventArgs : EventArgs
{
    public ICadView View { get; init; } = null!;
}

public class ViewRemovedEventArgs : EventArgs
{
    public ICadView View { get; init; } = null!;
}

public class ViewChangedEventArgs : EventArgs
{
    public ICadView View { get; init; } = null!;
    public string? OldName { get; init; }
}

public class OpenViewPanelRequestedEventArgs : EventArgs
{
    /// <summary>Where the host's UI element the request came from sits, when known.</summary>
    public WindowPositionOnVirtualScreen? PositionOfHoveredElement { get; init; }
}

/// <summary>A rectangle on the virtual screen (all monitors), in pixels.</summary>
public record WindowPositionOnVirtualScreen
{
    public int Left { get; init; }
    public int Top { get; init; }
    public int Width { get; init; }
    public int Height { get; init; }
}
