namespace Eltador.ViewModels.Collaboration;

/// <summary>The rules an issue meets before it can be saved: a title.</summary>
public class IssueValidator
{
    public bool IsValid(ICollaborationIssue issue) => !string.IsNullOrWhiteSpace(issue.Title);
}
