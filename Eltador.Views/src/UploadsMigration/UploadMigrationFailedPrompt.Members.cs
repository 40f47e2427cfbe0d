using System.Collections.Generic;
using Eltador.ViewModels.Uploads;

namespace Eltador.Views.UploadsMigration
{
    // The list the prompt's markup binds to (on the control itself), set by its constructor.
    public partial class UploadMigrationFailedPrompt
    {
        /// <summary>The markup loader's constructor: no failed uploads.</summary>
        public UploadMigrationFailedPrompt() : this([])
        {
        }

        public IEnumerable<FailedUploadMigrationViewModel> Uploads { get; }
    }
}
