using Eltador.ViewModels.BimTrack.DTOs;
using Eltador.ViewModels.Collaboration;

namespace Eltador.ViewModels.BimTrack;

/// <summary>The BIM-Track service (outside this build): its sign-in, the hubs and projects of the user, and a project's issues.</summary>
public interface IBimTrackClient : ICollaborationAuthenticator
{
    Task<IReadOnlyList<BimTrackHub>> GetHubsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<BimTrackProject>> GetProjectsAsync(BimTrackHub hub, CancellationToken cancellationToken);

    Task<BimTrackProjectMetadata> GetProjectMetadataAsync(long hubId, long projectId, CancellationToken cancellationToken);

    Task<BimTrackIssuePage> GetIssuesAsync(long hubId, long projectId, bool includeArchived, int pageSize, CancellationToken cancellationToken);

    /// <summary>Stores a new issue (number 0) or changes a stored one; gives the issue as stored.</summary>
    Task<BimTrackIssueData> SaveIssueAsync(long hubId, long projectId, BimTrackIssueData issue, CancellationToken cancellationToken);

    Task DeleteIssueAsync(long hubId, long projectId, long number, CancellationToken cancellationToken);

    /// <summary>Stores a PNG screenshot with the project and gives its id.</summary>
    Task<Guid> UploadSnapshotAsync(long hubId, long projectId, byte[] png, CancellationToken cancellationToken);

    Task<byte[]> GetSnapshotAsync(long hubId, long projectId, Guid snapshot, CancellationToken cancellationToken);
}
