/*
 * Holds an issue's view as three observable values: the screenshot id, the marked scene point and
 * the camera. Each setter goes through SetProperty, so bound views are told when any of them
 * changes.
 */
using GlmSharp;

namespace Eltador.ViewModels.Collaboration;

public class Viewport(ICollaborationIssue owner) : ObservableObject, IViewport
{
    private Guid _image;
    private dvec3? _position;
    private IssueCamera? _cameraPosition;

    public ICollaborationIssue Owner { get; } = owner;

    public Guid Image
    {
        get => _image;
        set => SetProperty(ref _image, value);
    }

    public dvec3? Position
    {
        get => _position;
        set => SetProperty(ref _position, value);
    }

    public IssueCamera? CameraPosition
    {
        get => _cameraPosition;
        set => SetProperty(ref _cameraPosition, value);
    }
}
