namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// The choices an external issue source offers its editor (types, priorities, people, …); sources
/// that offer none leave the lists empty.
/// </summary>
public class CollaborationSnapshotData
{
    public IReadOnlyList<object> IssueTypes { get; init; } = [];
    public IReadOnlyList<object> Priorities { get; init; } = [];
    public IReadOnlyList<object> Disciplines { get; init; } = [];
    public IReadOnlyList<object> Zones { get; init; } = [];
    public IReadOnlyList<object> Phases { get; init; } = [];
    public IReadOnlyList<object> AssignableUsers { get; init; } = [];
    public IReadOnlyList<object> IssueGroups { get; init; } = [];
    public IReadOnlyList<object> Teams { get; init; } = [];
    public IReadOnlyList<object> AvailableUsersToNotify { get; init; } = [];
}
