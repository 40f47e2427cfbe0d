namespace Eltador.ViewModels.Collaboration;

/// <summary>Where the issues of a document are kept.</summary>
public enum CollaborationIssuesSource
{
    Local,
    Cloud,
    Embedded,
    BimTrack,
}

/// <summary>Which issues a list loads.</summary>
public enum CollaborationIssuesScope
{
    All,
    Unarchived,
}
