using Eltador.ViewModels.Collaboration.BimTrack;

namespace Eltador.Views.Collaboration;

public partial class CollaborationIssueBimTrackView
{
  /// <summary>The issue the editor's fields are bound to.</summary>
  public BimTrackIssue Issue { get; }
}
