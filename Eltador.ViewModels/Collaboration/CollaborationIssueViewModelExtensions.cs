using Eltador.ViewModels.Collaboration.Bcf;

namespace Eltador.ViewModels.Collaboration;

public static class CollaborationIssueViewModelExtensions
{
    /// <summary>
    /// The editing view model of the panel's issue (made and listed on first use), null for no issue.
    /// The BCF importer-exporter is the one the panel's exports of the edited issue go through.
    /// </summary>
    public static CollaborationIssueViewModel? ToIssueViewModel(this ICollaborationIssue? issue, CollaborationPanelViewModel panel, IBcfImporterExporter bcfImporterExporter) =>
        issue == null ? null : panel.OpenIssue(issue);
}
