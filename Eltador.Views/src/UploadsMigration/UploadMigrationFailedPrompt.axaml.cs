/*
 * Takes the failed upload migrations passed to the prompt and splits them into panorama and
 * standalone groups, with flags saying whether each group has entries. The groups are filtered
 * again from Uploads on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Eltador.Localization;
using Eltador.ViewModels.Uploads;

namespace Eltador.Views.UploadsMigration
{
    public partial class UploadMigrationFailedPrompt : UserControl
    {
        // Data-binding hates event-based constructs, therefore the data is passed directly instead.
        public UploadMigrationFailedPrompt(IEnumerable<FailedUploadMigrationViewModel> uploads)
        {
            // Set before InitializeComponent, so the collection is already in place when the
            // markup loads.
            Uploads = uploads;
            InitializeComponent();
        }

        /// <summary>
        /// For a single CloudPanorama upload, this is true and HasFailedStandalones is false.
        /// </summary>
        public bool HasFailedPanoramas => Panoramas.Any();
        public bool HasFailedStandalones => Standalones.Any();

        public bool HasFailedUploads => Uploads.Any();

        /// <summary>
        /// Both Panorama and CloudPanorama uploads count as panoramas.
        /// </summary>
        public IEnumerable<FailedUploadMigrationViewModel> Panoramas =>
            Uploads.Where(u => u.Type is FailedUploadMigrationViewModel.UploadType.Panorama
                or FailedUploadMigrationViewModel.UploadType.CloudPanorama);

        public IEnumerable<FailedUploadMigrationViewModel> Standalones =>
            Uploads.Where(u => u.Type is FailedUploadMigrationViewModel.UploadType.Standalone);
    }
}
