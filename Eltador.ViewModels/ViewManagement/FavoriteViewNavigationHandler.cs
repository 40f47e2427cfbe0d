namespace Eltador.ViewModels.ViewManagement;

/// <summary>Steps through the favourite views (PageUp/PageDown), wrapping round, and shows the view reached.</summary>
public class FavoriteViewNavigationHandler(ViewManagementPanelViewModel viewModel)
{
    public Task NavigateToPreviousFavoriteViewAsync() => NavigateAsync(-1);

    public Task NavigateToNextFavoriteViewAsync() => NavigateAsync(1);

    private Task NavigateAsync(int step)
    {
        var favorites = viewModel.FavoriteViews;
        if (favorites.Count == 0 || viewModel.EditingView is not null)
        {
            return Task.CompletedTask;
        }
        var index = viewModel.ActiveView is { } active ? IndexOf(favorites, active) : -1;
        // With no favourite shown, the next is the first and the previous the last.
        var next = index < 0 ? (step > 0 ? 0 : favorites.Count - 1) : (index + step + favorites.Count) % favorites.Count;
        viewModel.SelectView(favorites[next]);
        return viewModel.ExportSelectedViewAsync();
    }

    private static int IndexOf(IReadOnlyList<ViewItemViewModel> items, ViewItemViewModel item)
    {
        for (var i = 0; i < items.Count; i++)
        {
            if (items[i] == item)
            {
                return i;
            }
        }
        return -1;
    }
}
