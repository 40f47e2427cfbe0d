namespace Eltador.ViewModels.Collaboration.Bcf;

public enum BcfImportStates
{
    Success,
    IncompatibleWithActiveDocument,
    InvalidProject,
}

/// <summary>
/// The outcome of a BCF import: its state, the BCF project's name, and the topics left out because
/// they could not be read (their id and title).
/// </summary>
public record BcfImportResult(BcfImportStates State, string? BcfProjectName, IReadOnlyList<(Guid Id, string Title)> InvalidIssues);
