namespace Eltador.ViewModels.Collaboration;

/// <summary>An issue kept in the document's embedded data (one data object an issue).</summary>
public class EmbeddedCollaborationIssue : ObservableObject, IEmbeddedCollaborationIssue
{
    private ulong _id;
    private string _title = string.Empty;
    private string _description = string.Empty;
    private CollaborationIssueState _state = CollaborationIssueState.Open;
    private bool _isArchived;
    private DateTime _lastModifiedDate;

    public EmbeddedCollaborationIssue(Guid storageId, DateTime creationDate)
    {
        StorageId = storageId;
        CreationDate = creationDate;
        _lastModifiedDate = creationDate;
        DefaultViewport = new Viewport(this);
    }

    public Guid StorageId { get; }

    /// <summary>Whether the values were read from the document's stored data rather than made here.</summary>
    public bool IsModelFromCache { get; init; }

    public ulong Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    /// <summary>The issue's state; null (the state box's when its editor closes and it loses its items) keeps it.</summary>
    public CollaborationIssueState State
    {
        get => _state;
        set => SetProperty(ref _state, value ?? _state);
    }

    public bool IsArchived
    {
        get => _isArchived;
        set => SetProperty(ref _isArchived, value);
    }

    public IViewport DefaultViewport { get; }

    public DateTime CreationDate { get; }

    public DateTime LastModifiedDate
    {
        get => _lastModifiedDate;
        set => SetProperty(ref _lastModifiedDate, value);
    }

    public void RefreshLastModifiedDate() => RaisePropertyChanged(nameof(LastModifiedDate));
}
