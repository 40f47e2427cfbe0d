using GlmSharp;

namespace Eltador.ViewModels.Collaboration;

/// <summary>The issue markers the renderer shows at the issues' positions.</summary>
public interface IRendererIssuesManager
{
    void Add(IViewport viewport);

    void Remove(IViewport viewport);

    void Clear();

    /// <summary>Shows the marker again after its position or its issue's state changed.</summary>
    void Update(IViewport viewport);
}

/// <summary>The renderer's camera as the issues keep it.</summary>
public interface ICollaborationIssueCameraAdapter
{
    /// <summary>Stores the renderer's current camera as the viewport's camera.</summary>
    void SetCameraToCurrentEltadorCamera(IViewport viewport);

    /// <summary>Gives the renderer back the camera it had before an issue moved it.</summary>
    void ResetCamera();

    /// <summary>Moves the renderer's camera to the viewport's camera.</summary>
    Task MoveCameraToAsync(IViewport viewport);

    /// <summary>The point of the scene at the centre of the renderer's view.</summary>
    dvec3 GetViewCenterPosition();
}

/// <summary>Issues kept on a server (the cloud, BIM-Track): loaded page by page and synchronised.</summary>
public interface IExternalCollaborationIssuesProvider
{
    /// <summary>Whether the server was reached on the last load; null until it is asked again.</summary>
    bool? SourceAvailability { get; set; }

    /// <summary>Makes the next load fetch every issue from the server again.</summary>
    bool ForceSyncPullOfIssues { get; set; }

    int PotentialTotalIssues { get; }

    int PageSize { get; }
}

/// <summary>The sign-in of an issue source that needs one.</summary>
public interface ICollaborationAuthenticator
{
    bool IsAuthenticated { get; }

    /// <summary>Signs in (or finds the user signed in); false when the user gave up.</summary>
    Task<bool> AuthenticateAsync(CancellationToken cancellationToken);

    void RetractAuthentication();
}

/// <summary>Whether an operation can run now, and if not, why.</summary>
public record CollaborationOperationAvailability(bool IsValid, string? ErrorContent);

/// <summary>A command of the collaboration panel with the text the user knows it by.</summary>
public record CollaborationCommand(string Name, string Label);

public static class CollaborationCommands
{
    public static CollaborationCommand SaveIssue { get; } = new(nameof(SaveIssue), Eltador.Localization.Collaboration.SaveIssue_Button);
}
