using Eltador.Cad.Documents;

namespace Eltador.ViewModels.SiteContext;

/// <summary>Waits until the document a site-context operation works on can be written to.</summary>
public interface IDocumentAccess
{
    ICadDocument Document { get; }

    /// <summary>Throws OperationCanceledException when the document closes or the user gives up.</summary>
    Task WaitForAccessibilityAsync(CancellationToken cancellationToken);
}
