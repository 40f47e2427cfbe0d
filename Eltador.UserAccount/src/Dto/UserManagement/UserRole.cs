/*
 * Account roles; an unset value defaults to Basic, the zero member.
 */
namespace Eltador.UserAccount.Dto.UserManagement
{
    public enum UserRole
    {
        Basic,
        Owner,
        Managed
    }
}
