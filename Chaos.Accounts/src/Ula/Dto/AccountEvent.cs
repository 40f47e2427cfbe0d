/*
 * Names the two account events: a user logging in or out.
 */
namespace Chaos.Accounts.Ula.Dto;

public enum AccountEvent
{
    Login,
    Logout
}
