namespace Eltador.ViewModels.Collaboration;

/// <summary>Hands the collaboration mode's use on to whoever tracks it (entering the mode, creating an issue).</summary>
public static class CollaborationObserver
{
    public static event EventHandler<CollaborationIssuesSource>? ModeEntered;

    public static event EventHandler? IssueCreated;

    public static void OnModeEntered(CollaborationIssuesSource source) => ModeEntered?.Invoke(null, source);

    public static void OnIssueCreated() => IssueCreated?.Invoke(null, EventArgs.Empty);
}
