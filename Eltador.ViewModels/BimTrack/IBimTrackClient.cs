using Eltador.ViewModels.BimTrack.DTOs;
using Eltador.ViewModels.Collaboration;

namespace Eltador.ViewModels.BimTrack;

/// <summary>The BIM-Track service (outside this build): its sign-in, and the hubs and projects of the user.</summary>
public interface IBimTrackClient : ICollaborationAuthenticator
{
    Task<IReadOnlyList<BimTrackHub>> GetHubsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<BimTrackProject>> GetProjectsAsync(BimTrackHub hub, CancellationToken cancellationToken);
}
