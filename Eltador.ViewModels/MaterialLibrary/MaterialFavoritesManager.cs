using Eltador.EltadorSettings;

namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>The user's favourite library materials, kept in the general settings.</summary>
public class MaterialFavoritesManager(ISettingsDataProvider settingsDataProvider)
{
    private readonly HashSet<Guid> _favorites = [.. settingsDataProvider.CurrentSettingsData.GetValue<Setting.MaterialLibraryFavorites, Guid[]?>() ?? []];

    public IReadOnlyCollection<Guid> Favorites => _favorites;

    public bool IsFavorite(Guid id) => _favorites.Contains(id);

    public void StoreFavorites()
    {
        settingsDataProvider.CurrentSettingsData.SetValue<Setting.MaterialLibraryFavorites, Guid[]>([.. _favorites]);
        settingsDataProvider.SaveGeneralSettings();
    }
}
