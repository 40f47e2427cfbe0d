using Avalonia.LogicalTree;
using Eltador.ViewModels.Collaboration.BimTrack;

namespace Eltador.Views.Collaboration;

public partial class CollaborationIssueBimTrackView
{
  private object? _detachedDataContext;

  /// <summary>The issue the editor's fields are bound to.</summary>
  public BimTrackIssue Issue { get; }

  /// <summary>
  /// Lets go of the issue before the fields are detached: their lists emptying as they leave would
  /// otherwise write nulls into the issue's state, type, priority, ...
  /// </summary>
  protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
  {
    _detachedDataContext = DataContext;
    DataContext = null;
    base.OnDetachedFromLogicalTree(e);
  }

  protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
  {
    DataContext ??= _detachedDataContext;
    base.OnAttachedToLogicalTree(e);
  }
}
