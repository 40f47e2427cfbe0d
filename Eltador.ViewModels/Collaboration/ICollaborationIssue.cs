using System.ComponentModel;
using Eltador.ViewModels.Collaboration.BimTrack;

namespace Eltador.ViewModels.Collaboration;

/// <summary>An issue of a document. An issue not stored yet has the id 0.</summary>
public interface ICollaborationIssue : INotifyPropertyChanged
{
    ulong Id { get; }

    string Title { get; set; }

    string Description { get; set; }

    CollaborationIssueState State { get; set; }

    IViewport DefaultViewport { get; }

    DateTime CreationDate { get; }

    DateTime LastModifiedDate { get; }

    /// <summary>Tells again the modification date, so shown ages ("5 minutes ago") follow the clock.</summary>
    void RefreshLastModifiedDate();
}

/// <summary>An issue that can be archived (hidden from the list) and restored.</summary>
public interface IArchivableCollaborationIssue : ICollaborationIssue
{
    bool IsArchived { get; set; }
}

/// <summary>An issue kept in the document's embedded data.</summary>
public interface IEmbeddedCollaborationIssue : IArchivableCollaborationIssue
{
    /// <summary>The key of the issue's object in the document's embedded data.</summary>
    Guid StorageId { get; }
}

public static class CollaborationIssueExtensions
{
    public static bool IsNewIssue(this ICollaborationIssue issue) => issue.Id == 0;

    /// <summary>Copies the editable values of one issue onto another.</summary>
    public static void CopyValuesTo(this ICollaborationIssue source, ICollaborationIssue target)
    {
        target.Title = source.Title;
        target.Description = source.Description;
        target.State = source.State;
        target.DefaultViewport.Image = source.DefaultViewport.Image;
        target.DefaultViewport.Position = source.DefaultViewport.Position;
        target.DefaultViewport.CameraPosition = source.DefaultViewport.CameraPosition;
        if (source is IArchivableCollaborationIssue archivableSource && target is IArchivableCollaborationIssue archivableTarget)
        {
            archivableTarget.IsArchived = archivableSource.IsArchived;
        }
        if (source is BimTrackIssue bimTrackSource && target is BimTrackIssue bimTrackTarget)
        {
            bimTrackSource.CopyBimTrackValuesTo(bimTrackTarget);
        }
    }

    /// <summary>Whether two issues hold the same editable values.</summary>
    public static bool HasSameValues(this ICollaborationIssue issue, ICollaborationIssue other) =>
        issue.Title == other.Title
        && issue.Description == other.Description
        && issue.State == other.State
        && issue.DefaultViewport.Image == other.DefaultViewport.Image
        && issue.DefaultViewport.Position == other.DefaultViewport.Position
        && issue.DefaultViewport.CameraPosition == other.DefaultViewport.CameraPosition
        && (issue is not BimTrackIssue bimTrackIssue || other is not BimTrackIssue bimTrackOther || bimTrackIssue.HasSameBimTrackValues(bimTrackOther));
}
