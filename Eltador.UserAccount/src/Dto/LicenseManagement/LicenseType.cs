/*
 * Where a license came from: manual entry, subscription or organization.
 */
namespace Eltador.UserAccount.Dto.LicenseManagement;

public enum LicenseType
{
    ManuallyAdded = 0,
    FromSubscription = 1,
    FromOrganization = 2
}
