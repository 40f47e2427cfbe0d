namespace Eltador.ViewModels.UploadsMigration;

/// <summary>The uploads that are ready to be moved to the account's cloud.</summary>
public interface IUploadsMigrationDataProvider
{
    /// <summary>Fetches (once, then kept) the counts of the uploads ready to migrate.</summary>
    Task<MigrationReadyUploadData> GetAllMigrationDataAsync();

    /// <summary>The number of uploads ready to migrate as last fetched; 0 before the first fetch.</summary>
    int GetCurrentMigrationReadyItemsCount();
}
