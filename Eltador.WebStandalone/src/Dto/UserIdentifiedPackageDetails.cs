/*
 * Pairs package details from the server with the locally known owner identity.
 */
namespace Eltador.WebStandalone.Dto
{
    public class UserIdentifiedPackageDetails : PackageDetails
    {
        /// <summary>
        /// Create with server provided package details and local user data.
        /// </summary>
        public UserIdentifiedPackageDetails(PackageDetails packageDetails, UserIdentity owner)
        {
            // Each of the five base properties is copied by hand, so a property added to
            // PackageDetails must be added here too. A null packageDetails throws
            // NullReferenceException.
            Id = packageDetails.Id;
            ProjectName = packageDetails.ProjectName;
            CreateTime = packageDetails.CreateTime;
            ViewLink = packageDetails.ViewLink;
            IsHostedInCollaboration = packageDetails.IsHostedInCollaboration;
            Owner = owner;
        }

        public UserIdentity Owner { get; set; }
    }
}
