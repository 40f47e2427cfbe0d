/*
 * Event data that carries the token state reached; waiters use it to finish their initialization
 * wait.
 */
using System;

namespace Chaos.Accounts.Ula.Client;

public class UlaTokenStateChangedEventArgs(UlaTokenState state) : EventArgs
{
    public UlaTokenState State { get; } = state;
}
