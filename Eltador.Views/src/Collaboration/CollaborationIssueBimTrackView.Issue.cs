using Avalonia;
using Avalonia.Controls;
using Eltador.ViewModels.Collaboration.BimTrack;

namespace Eltador.Views.Collaboration;

public partial class CollaborationIssueBimTrackView
{
  /// <summary>The issue the editor's fields are bound to.</summary>
  public BimTrackIssue Issue { get; }

  /// <summary>
  /// Lets go of the issue before the fields leave the visual tree: their lists, found through it,
  /// empty as they leave, and the combo boxes would write nulls into the issue's type, priority, ...
  /// </summary>
  protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
  {
    ((Control)Content!).DataContext = null;
    base.OnDetachedFromVisualTree(e);
  }

  /// <summary>Shown again, the fields take the issue back.</summary>
  protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
  {
    base.OnAttachedToVisualTree(e);
    ((Control)Content!).DataContext ??= Issue;
  }
}
