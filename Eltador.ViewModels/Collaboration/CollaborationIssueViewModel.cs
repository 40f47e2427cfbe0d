using System.ComponentModel;
using Eltador.Cad.Documents;

namespace Eltador.ViewModels.Collaboration;

/// <summary>
/// An issue being edited: <see cref="Issue"/> takes the edits, <see cref="Model"/> keeps the values
/// last saved, so the edits can be told (<see cref="UnsavedChanges"/>), saved or dropped.
/// </summary>
public class CollaborationIssueViewModel : CollaborationIssue
{
    private readonly IssueValidator _validator;
    private readonly EmbeddedCollaborationIssue _model;

    public CollaborationIssueViewModel(ICollaborationIssue issue, ICollaborationIssuesProvider? provider, IssueValidator? validator, CollaborationSnapshotData? snapshotData)
    {
        Issue = issue;
        Document = provider?.Document;
        CanBeEdited = provider != null;
        CollaborationSnapshotData = snapshotData ?? new CollaborationSnapshotData();
        _validator = validator ?? new IssueValidator();
        var storageId = issue is IEmbeddedCollaborationIssue embedded ? embedded.StorageId : Guid.NewGuid();
        _model = issue is BimTrack.BimTrackIssue
            ? new BimTrack.BimTrackIssue(storageId, issue.CreationDate) { Id = issue.Id }
            : new EmbeddedCollaborationIssue(storageId, issue.CreationDate) { Id = issue.Id };
        issue.CopyValuesTo(_model);
        issue.PropertyChanged += Issue_PropertyChanged;
        issue.DefaultViewport.PropertyChanged += Issue_PropertyChanged;
    }

    /// <summary>The issue the edits go to.</summary>
    public ICollaborationIssue Issue { get; }

    /// <summary>The issue's values as last saved.</summary>
    public override ICollaborationIssue Model => _model;

    public ICadDocument? Document { get; }

    public bool CanBeEdited { get; }

    public CollaborationSnapshotData CollaborationSnapshotData { get; }

    /// <summary>True for an issue not stored yet, false for a stored one.</summary>
    public bool? IsCreatingNew => Issue.IsNewIssue();

    public bool IsValid => _validator.IsValid(Issue);

    public bool UnsavedChanges => IsCreatingNew == true || !Issue.HasSameValues(_model);

    /// <summary>Takes the edits as the saved values.</summary>
    public void Save()
    {
        Issue.CopyValuesTo(_model);
        RaisePropertyChanged(nameof(UnsavedChanges));
    }

    /// <summary>Drops the edits: the issue gets its saved values back.</summary>
    public void Revert()
    {
        _model.CopyValuesTo(Issue);
        RaisePropertyChanged(nameof(UnsavedChanges));
    }

    private void Issue_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsValid));
        RaisePropertyChanged(nameof(UnsavedChanges));
    }
}
