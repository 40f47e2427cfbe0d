namespace Eltador.ViewModels.Materials.Listing;

/// <summary>
/// The materials the last import brought in, which the material list marks; and whether texture
/// overwrites still need to be confirmed (once the user has confirmed one in this session, the next
/// imports do not ask again).
/// </summary>
public class RecentlyImportedMaterialCache
{
    private readonly HashSet<MaterialEntryId> _recent = [];
    private bool _textureConfirmed;

    public event EventHandler? CacheChanged;

    public void AddToCache(IEnumerable<MaterialEntryId> ids)
    {
        _recent.Clear();
        _recent.UnionWith(ids);
        CacheChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool Contains(MaterialEntryId id) => _recent.Contains(id);

    public bool IsTextureConfirmationAvailable() => !_textureConfirmed;

    public void SetTextureConfirmed() => _textureConfirmed = true;
}
