/*
 * Begin and End set and clear IsMigrating around a migration.
 */
namespace Eltador.ViewModels.UploadsMigration;

public partial class UploadsMigrationState
{
    public void BeginMigration() => IsMigrating = true;

    public void EndMigration() => IsMigrating = false;
}
