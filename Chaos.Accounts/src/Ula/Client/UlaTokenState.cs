/*
 * Ula token states; only Available lets the account manager query accounts.
 */
namespace Chaos.Accounts.Ula.Client;

public enum UlaTokenState
{
    Uninitialized,
    Unavailable,
    Available
}
