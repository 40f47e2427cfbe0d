/*
 * Account states; Uninitialized lasts only until the first poll completes.
 */
namespace Chaos.Accounts.Services;

public enum AccountState
{
    Uninitialized,
    Unavailable,
    Authenticated,
    Unauthenticated
}
