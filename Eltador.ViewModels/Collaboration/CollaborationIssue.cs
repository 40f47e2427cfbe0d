namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// An issue as the lists sort it (by <see cref="Id"/>, <see cref="Title"/> or <see cref="State"/>):
/// the values of its stored <see cref="Model"/>.
/// </summary>
public abstract class CollaborationIssue : ObservableObject
{
    public abstract ICollaborationIssue Model { get; }

    public ulong Id => Model.Id;

    public string Title => Model.Title;

    public CollaborationIssueState State => Model.State;
}
