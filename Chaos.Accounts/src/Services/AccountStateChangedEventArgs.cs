/*
 * Event data that carries the account state reached, fixed when the arguments are created.
 */
namespace Chaos.Accounts.Services;

using System;


public class AccountStateChangedEventArgs : EventArgs
{
    public AccountState State { get; }

    public AccountStateChangedEventArgs(AccountState state)
    {
        State = state;
    }
}
