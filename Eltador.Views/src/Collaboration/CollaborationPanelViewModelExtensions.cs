using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Collaboration.Bcf;

namespace Eltador.Views.Collaboration;

public static class CollaborationPanelViewModelExtensions
{
    /// <summary>
    /// Imports the issues of the picked BCF files into the provider's document; issues kept on a
    /// server are then fetched again in full.
    /// </summary>
    public static async Task<IReadOnlyList<BcfImportResult>> ImportViaBcf(this CollaborationPanelViewModel viewModel, IReadOnlyList<IStorageFile> files,
        IEmbeddedCollaborationIssuesProvider? issuesProvider, IExternalCollaborationIssuesProvider? externalIssuesProvider)
    {
        if (issuesProvider == null)
        {
            return [];
        }
        var paths = files.Select(file => file.TryGetLocalPath()).OfType<string>().ToArray();
        var results = await viewModel.ImportViaBcf(paths, issuesProvider);
        if (externalIssuesProvider != null)
        {
            externalIssuesProvider.ForceSyncPullOfIssues = true;
        }
        return results;
    }
}
