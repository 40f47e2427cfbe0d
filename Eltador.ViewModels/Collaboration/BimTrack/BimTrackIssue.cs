/*
 * Holds the BIM-Track fields of an issue on top of an embedded issue and reports every change to
 * them through PropertyChanged. Each scalar setter notifies itself. A change to any of the four
 * collections notifies under the collection's name, and so does an edit inside any custom
 * attribute added to the issue. CopyBimTrackValuesTo and HasSameBimTrackValues copy and compare
 * the same set of fields. Custom attributes are compared by their values, not by instance. The two
 * attribute classes are observable values whose edits bubble up to the issue that holds them.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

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
    /// <summary>
    /// Typed as object, these hold whatever the editor picks; the provider fills them with the
    /// project's value objects.
    /// </summary>
    private object? _type;
    private object? _priority;
    private object? _zone;
    private object? _phase;
    private object? _assignedTo;
    private DateTimeOffset? _dueDate;
    private string? _group;

    public BimTrackIssue(Guid storageId, DateTime creationDate) : base(storageId, creationDate)
    {
        // The collections are get-only and never replaced, so these handlers, wired once here,
        // keep covering every later change.
        Disciplines.CollectionChanged += (_, _) => RaisePropertyChanged(nameof(Disciplines));
        Confidentiality.CollectionChanged += (_, _) => RaisePropertyChanged(nameof(Confidentiality));
        UsersToNotify.CollectionChanged += (_, _) => RaisePropertyChanged(nameof(UsersToNotify));
        CustomAttributes.CollectionChanged += CustomAttributes_CollectionChanged;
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

    /// <summary>
    /// Filled in place by Replace, so the subscription made in the constructor stays attached.
    /// </summary>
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

    /// <summary>Copies the BIM-Track fields onto another issue (its attributes as copies).</summary>
    public void CopyBimTrackValuesTo(BimTrackIssue target)
    {
        target.IsRestricted = IsRestricted;
        target.Type = Type;
        target.Priority = Priority;
        target.Zone = Zone;
        target.Phase = Phase;
        target.AssignedTo = AssignedTo;
        target.DueDate = DueDate;
        target.Group = Group;
        // Disciplines, teams and users are shared by reference, since only the lists are rebuilt.
        Replace(target.Disciplines, Disciplines);
        Replace(target.Confidentiality, Confidentiality);
        Replace(target.UsersToNotify, UsersToNotify);
        // Text and predefined attributes get new instances, so editing the copy leaves the source
        // unchanged; the predefined value list itself is shared, and any other item is passed
        // through as is.
        Replace(target.CustomAttributes, CustomAttributes.Select(a => a switch
        {
            BimTrackCustomPredefinedAttribute p => new BimTrackCustomPredefinedAttribute(p.Name, p.PredefinedValues) { SelectedValue = p.SelectedValue },
            BimTrackCustomTextAttribute t => new BimTrackCustomTextAttribute(t.Name) { TextValue = t.TextValue },
            _ => a,
        }).ToArray());
    }

    /// <summary>
    /// A null Group equals an empty one. Collections must match in order, so disciplines [A, B]
    /// differ from [B, A]. Attributes are compared only by value and position, not by name, and
    /// empty text counts as null.
    /// </summary>
    public bool HasSameBimTrackValues(BimTrackIssue other) =>
        IsRestricted == other.IsRestricted && Equals(Type, other.Type) && Equals(Priority, other.Priority) && Equals(Zone, other.Zone)
        && Equals(Phase, other.Phase) && Equals(AssignedTo, other.AssignedTo) && DueDate == other.DueDate
        && (Group ?? string.Empty) == (other.Group ?? string.Empty)
        && Disciplines.SequenceEqual(other.Disciplines) && Confidentiality.SequenceEqual(other.Confidentiality)
        && UsersToNotify.SequenceEqual(other.UsersToNotify) && CustomAttributes.Select(ValueOf).SequenceEqual(other.CustomAttributes.Select(ValueOf));

    /// <summary>An attribute's value: the chosen entry, or the text (null when empty).</summary>
    public static object? ValueOf(object attribute) => attribute switch
    {
        BimTrackCustomPredefinedAttribute p => p.SelectedValue,
        BimTrackCustomTextAttribute t => string.IsNullOrEmpty(t.TextValue) ? null : t.TextValue,
        _ => null,
    };

    private static void Replace(ObservableCollection<object> target, IEnumerable<object> values)
    {
        // Takes a snapshot first, so passing the target itself, or a lazy query over it, does not
        // lose the items when Clear runs.
        var items = values.ToArray();
        // Clear and each Add raise CollectionChanged, so one replace notifies once per item plus
        // once for the clear.
        target.Clear();
        foreach (var item in items)
        {
            target.Add(item);
        }
    }

    private void CustomAttributes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A Clear reports a reset without NewItems, so nothing is subscribed then; each attribute
        // that is added gets a handler that bubbles edits to its value up as a CustomAttributes
        // change.
        foreach (var attribute in e.NewItems?.OfType<INotifyPropertyChanged>() ?? [])
        {
            attribute.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(CustomAttributes));
        }
        // Raised for every collection change, including removals.
        RaisePropertyChanged(nameof(CustomAttributes));
    }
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
