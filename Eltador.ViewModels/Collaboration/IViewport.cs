using System.ComponentModel;
using GlmSharp;

namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// The view of an issue: its screenshot (<see cref="Image"/>, empty until one is taken), the marked
/// point in the scene and the camera the screenshot was taken from.
/// </summary>
public interface IViewport : INotifyPropertyChanged
{
    Guid Image { get; set; }

    ICollaborationIssue Owner { get; }

    dvec3? Position { get; set; }

    IssueCamera? CameraPosition { get; set; }
}

/// <summary>A camera: where it stands, where it looks and which way is up.</summary>
public readonly record struct IssueCamera(dvec3 Position, dvec3 Direction, dvec3 Up);
