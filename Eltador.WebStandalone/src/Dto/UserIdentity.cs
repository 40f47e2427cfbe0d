namespace Eltador.WebStandalone.Dto
{
    /// <summary>
    /// Describes an owner of an uploaded package via licence ID and user ID.
    /// </summary>
    public class UserIdentity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserIdentity"/> class.
        /// </summary>
        /// <param name="licenseId">The owner's licence ID.</param>
        /// <param name="userId">The owner's user ID.</param>
        public UserIdentity(string licenseId, string userId)
        {
            LicenseId = licenseId;
            UserId = userId;
        }

        /// <summary>
        /// Gets the licence ID.
        /// </summary>
        public string LicenseId { get; }

        /// <summary>
        /// Gets the user ID.
        /// </summary>
        public string UserId { get; }
    }
}
