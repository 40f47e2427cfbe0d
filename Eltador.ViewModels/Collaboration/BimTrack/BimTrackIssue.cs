using System.Collections.ObjectModel;

namespace Eltador.ViewModels.Collaboration.BimTrack;

/// <summary>An issue of the BIM-Track service, with the fields its editor offers.</summary>
public interface IBimTrackIssue : IArchivableCollaborationIssue
{
    bool IsRestricted { get; set; }
}

/// <summary>
/// A BIM-Track issue: besides title, description, state and view, its type, priority, disciplines,
/// zone, phase, assignee, due date, group, confidentiality (teams), users to notify, visibility and
/// the project's own attributes.
/// </summary>
public class BimTrackIssue : EmbeddedCollaborationIssue, IBimTrackIssue
{
    private bool _isRestricted;
    private object? _type;
    private object? _priority;
    private object? _zone;
    private object? _phase;
    private object? _assignedTo;
    private DateTimeOffset? _dueDate;
    private string? _group;

    public BimTrackIssue(Guid storageId, DateTime creationDate) : base(storageId, creationDate)
    {
    }

    public bool IsRestricted
    {
        get => _isRestricted;
        set => SetProperty(ref _isRestricted, value);
    }

    public object? Type
    {
        get => _type;
        set => SetProperty(ref _type, value);
    }

    public object? Priority
    {
        get => _priority;
        set => SetProperty(ref _priority, value);
    }

    public ObservableCollection<object> Disciplines { get; } = [];

    public object? Zone
    {
        get => _zone;
        set => SetProperty(ref _zone, value);
    }

    public object? Phase
    {
        get => _phase;
        set => SetProperty(ref _phase, value);
    }

    public object? AssignedTo
    {
        get => _assignedTo;
        set => SetProperty(ref _assignedTo, value);
    }

    public DateTimeOffset? DueDate
    {
        get => _dueDate;
        set => SetProperty(ref _dueDate, value);
    }

    public string? Group
    {
        get => _group;
        set => SetProperty(ref _group, value);
    }

    public ObservableCollection<object> Confidentiality { get; } = [];

    public ObservableCollection<object> UsersToNotify { get; } = [];

    public ObservableCollection<object> CustomAttributes { get; } = [];
}

/// <summary>A project attribute chosen from set values.</summary>
public class BimTrackCustomPredefinedAttribute(string name, IReadOnlyList<object> predefinedValues) : ObservableObject
{
    private object? _selectedValue;

    public string Name { get; } = name;

    public IReadOnlyList<object> PredefinedValues { get; } = predefinedValues;

    public object? SelectedValue
    {
        get => _selectedValue;
        set => SetProperty(ref _selectedValue, value);
    }
}

/// <summary>A project attribute holding free text.</summary>
public class BimTrackCustomTextAttribute(string name) : ObservableObject
{
    private string? _textValue;

    public string Name { get; } = name;

    public string? TextValue
    {
        get => _textValue;
        set => SetProperty(ref _textValue, value);
    }
}
