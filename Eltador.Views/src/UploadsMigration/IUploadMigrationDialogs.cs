/*
 * Shows the dialogs of the uploads migration: a login prompt, a migration prompt with item counts,
 * and a failure message listing the items that could not be migrated.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AvaloniaTheme;
using Eltador.Panorama.Dto;
using Eltador.ViewModels.Panorama;
using Eltador.WebStandalone.Dto;

namespace Eltador.Views.UploadsMigration
{
    public interface IUploadMigrationDialogs
    {
        Task<bool> ShowPromptToLoginDialogAsync(
            EltadorWindow owner,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes separate counts of panoramas, galleries and standalones for the migration prompt.
        /// </summary>
        Task<bool> ShowPromptToMigrateUploadsDialogAsync(
            EltadorWindow owner,
            int panoramaCount,
            int galleryCount,
            int standaloneCount);

        Task<bool> ShowUploadMigrationFailedMessageAsync(
            EltadorWindow owner,
            IEnumerable<PanoramaData> failedPanoramas,
            IEnumerable<PanoramaTour> failedGalleries,
            IEnumerable<UserIdentifiedPackageDetails> failedStandalones);
    }
}
