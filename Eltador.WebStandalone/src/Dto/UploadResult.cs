using System;

namespace Eltador.WebStandalone.Dto
{
    public class UploadResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadResult"/> class.
        /// </summary>
        /// <param name="id">The id of the uploaded package.</param>
        /// <param name="location">The location of the uploaded package.</param>
        public UploadResult(Guid id, Uri location)
        {
            PackageId = id;
            Location = location;
        }

        /// <summary>
        /// Gets the package's id.
        /// </summary>
        public Guid PackageId { get; }

        /// <summary>
        /// Gets the package's location.
        /// </summary>
        public Uri Location { get; }
    }
}
