using Eltador.ViewModels.Collaboration;

namespace Eltador.Views.Collaboration;

public partial class CollaborationIssueEmbeddedView
{
    /// <summary>The issue the editor's fields are bound to.</summary>
    public ICollaborationIssue Issue { get; }
}
