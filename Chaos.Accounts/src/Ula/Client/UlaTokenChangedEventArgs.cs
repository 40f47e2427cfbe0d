/*
 * Event data for a token change; the token is kept in a private field.
 */
using System;

namespace Chaos.Accounts.Ula.Client;

public class UlaTokenChangedEventArgs(string accessToken) : EventArgs
{
    readonly string _accessToken = accessToken;
}
