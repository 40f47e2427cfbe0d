/*
 * Event data that carries the changed account, which may be null.
 */
using System;

namespace Chaos.Accounts.Services;

public class AccountChangedEventArgs(ChaosAccount? account) : EventArgs
{
    public ChaosAccount? Account { get; } = account;
}
