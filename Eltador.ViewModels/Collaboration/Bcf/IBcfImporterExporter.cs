namespace Eltador.ViewModels.Collaboration.Bcf;

/// <summary>Writes issues to a BCF 2.1 file (.bcfzip) and reads them back into a document.</summary>
public interface IBcfImporterExporter
{
    Task<BcfImportResult> ImportAsync(IEmbeddedCollaborationIssuesProvider issuesProvider, string documentName, string filename);

    Task ExportAsync(IEnumerable<ICollaborationIssue> issues, ICollaborationIssuesProvider issuesProvider, string documentName, string filename);
}
