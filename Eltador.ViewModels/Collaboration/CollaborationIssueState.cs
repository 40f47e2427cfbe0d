namespace Eltador.ViewModels.Collaboration;

/// <summary>The state of an issue; states order by their id, so a list can be sorted by state.</summary>
public sealed class CollaborationIssueState : IComparable<CollaborationIssueState>
{
    public static readonly CollaborationIssueState Unknown = new(-1, "Unknown");
    public static readonly CollaborationIssueState Open = new(0, "Open");
    public static readonly CollaborationIssueState InProgress = new(1, "In progress");
    public static readonly CollaborationIssueState Done = new(2, "Done");

    public static IReadOnlyList<CollaborationIssueState> All { get; } = [Open, InProgress, Done];

    private CollaborationIssueState(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public int Id { get; }

    public string Name { get; }

    /// <summary>The state of the given name (as BCF files write it), or <see cref="Unknown"/>.</summary>
    public static CollaborationIssueState FromName(string? name) =>
        All.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) ?? Unknown;

    public int CompareTo(CollaborationIssueState? other) => other == null ? 1 : Id.CompareTo(other.Id);

    public override string ToString() => Name;
}
