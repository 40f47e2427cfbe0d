using System;

namespace Eltador.WebStandalone.Dto
{
    public class MigrationRequest
    {
        /// <summary>
        /// Gets or sets the GUID of the webstandalone project to be migrated.
        /// </summary>
        public Guid ProjectGuid { get; set; }

        /// <summary>
        /// Identifier of the account user sent with the migration request.
        /// </summary>
        public string UserId { get; set; }
    }
}
