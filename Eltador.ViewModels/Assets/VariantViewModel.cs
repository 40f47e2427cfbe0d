/*
 * Holds one variant's fixed display data, with a selection flag that bindings can follow.
 */
using SkiaSharp;

namespace Eltador.ViewModels.Assets;

/// <summary>One variant of an asset as a tile or the variant selector shows it.</summary>
public partial class VariantViewModel(Guid variantId, string name, string? description, SKBitmap? thumbnail, bool isNew, IAssetStaticData staticData)
    : ObservableObject
{
    private bool _isSelected;

    public Guid VariantId { get; } = variantId;
    public string Name { get; } = name;
    public string? Description { get; } = description;
    public SKBitmap? Thumbnail { get; } = thumbnail;
    public bool IsNew { get; } = isNew;
    public IAssetStaticData StaticData { get; } = staticData;

    /// <summary>
    /// Set through SetProperty so bindings see selection changes.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    /// <summary>
    /// Lets controls that show an item by its text display the variant's name.
    /// </summary>
    public override string ToString() => Name;
}
