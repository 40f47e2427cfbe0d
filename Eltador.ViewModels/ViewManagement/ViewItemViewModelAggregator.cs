using Eltador.Cad.Documents;
using Eltador.Cad.Views;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>Gathers the views of the open documents, each with the renderer's data of it, by document.</summary>
public class ViewItemViewModelAggregator(ICadDocuments documents, ICadViews views, IEltadorViewDataManager viewDataManager)
{
    /// <summary>An empty query lets every view pass; otherwise the name must contain it, case ignored.</summary>
    public static bool ViewPassesQueryFilter(string name, string? query) =>
        string.IsNullOrWhiteSpace(query) || name.Contains(query.Trim(), StringComparison.CurrentCultureIgnoreCase);

    /// <summary>The groups of the open documents; a document's earlier group is kept (its expanded state and filter).</summary>
    public async Task<IReadOnlyList<DocumentViewsGroup>> LoadAsync(IReadOnlyList<DocumentViewsGroup> previous)
    {
        var groups = new List<DocumentViewsGroup>();
        foreach (var document in documents.GetAllDocuments().Where(d => !d.IsClosed))
        {
            var cadViews = await views.GetAllViewsAsync(document);
            var duplicates = cadViews.GroupBy(v => v.Name).Where(g => g.Count() > 1).Select(g => g.Key).ToHashSet();
            var items = new List<ViewItemViewModel>();
            foreach (var view in cadViews)
            {
                var sun = await view.GetSunPositionAsync();
                items.Add(new ViewItemViewModel(view, viewDataManager.GetViewData(view), sun is ExplicitSunPosition, !duplicates.Contains(view.Name)));
            }
            var group = previous.FirstOrDefault(g => ReferenceEquals(g.Document, document)) ?? new DocumentViewsGroup(document);
            group.SetViews(items);
            groups.Add(group);
        }
        return groups;
    }
}
