namespace Eltador.Views.UploadsMigration;

// The texts the prompt's markup binds to (on the control itself), set by its constructor.
public partial class UploadsMigrationPrompt
{
    /// <summary>The markup loader's constructor: nothing to migrate.</summary>
    public UploadsMigrationPrompt() : this(0, 0, 0)
    {
    }

    public int ItemsCount { get; }

    public string PanoramaItemsText { get; }

    public string StandaloneItemsText { get; }

    public string GalleryItemsText { get; }
}
