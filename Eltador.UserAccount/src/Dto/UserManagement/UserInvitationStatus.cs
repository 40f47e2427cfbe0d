/*
 * Invitation states; an unset value defaults to Pending, the zero member.
 */
namespace Eltador.UserAccount.Dto.UserManagement
{
    public enum UserInvitationStatus
    {
        Pending,
        Accepted,
        Declined,
        Revoked,
        Error
    }
}
