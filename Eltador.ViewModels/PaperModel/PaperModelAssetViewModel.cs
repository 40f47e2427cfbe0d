namespace Eltador.ViewModels.PaperModel;

/// <summary>An asset variant of the document with the objects (persistent ids) placed of it.</summary>
public class PaperModelAssetViewModel(string variantId, string variantName, PaperModelFilterCategories category, IReadOnlyList<string> persistentIds, object? previewImage = null)
{
    public string VariantId { get; } = variantId;

    public string VariantName { get; } = variantName;

    public PaperModelFilterCategories Category { get; } = category;

    public IReadOnlyList<string> PersistentIds { get; } = persistentIds;

    public object? PreviewImage { get; } = previewImage;
}
