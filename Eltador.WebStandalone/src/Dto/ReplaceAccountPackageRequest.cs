using System;

namespace Eltador.WebStandalone.Dto
{
    /// <summary>
    /// Contains the package guids to replace.
    /// </summary>
    public class ReplaceAccountPackageRequest
    {
        /// <summary>
        /// Gets or sets the package guid that will be updated.
        /// </summary>
        public Guid SourceGuid { get; set; }

        /// <summary>
        /// Gets or sets the package guid that will be linked to and removed at the end.
        /// </summary>
        public Guid TargetGuid { get; set; }
    }
}
