namespace Eltador.ViewModels.UploadsMigration;

/// <summary>How many uploads of each kind can be moved to the account's cloud.</summary>
public sealed record MigrationReadyUploadData(int PanoramaCount, int GalleryCount, int StandaloneCount)
{
    public int TotalCount => PanoramaCount + GalleryCount + StandaloneCount;

    public bool HasData => TotalCount > 0;
}
