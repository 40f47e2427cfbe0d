namespace Eltador.ViewModels.ViewManagement;

/// <summary>A property of a view the view management saves, in the order errors are listed.</summary>
public enum ViewProperty
{
    Name,
    Camera,
    ProjectionMode,
    SunPosition,
}

public static class ViewPropertyExtensions
{
    /// <summary>The view management's property for the host's view property.</summary>
    public static ViewProperty ToViewProperty(this global::Eltador.Cad.Views.ViewProperty property) => property switch
    {
        global::Eltador.Cad.Views.ViewProperty.Name => ViewProperty.Name,
        global::Eltador.Cad.Views.ViewProperty.CameraProjection => ViewProperty.ProjectionMode,
        global::Eltador.Cad.Views.ViewProperty.CameraOrientation => ViewProperty.Camera,
        _ => ViewProperty.SunPosition,
    };
}
