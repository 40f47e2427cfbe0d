/*
 * Event data for an access token change; the token is kept in a private field and no accessor
 * exposes it.
 */
namespace Chaos.Accounts.Services;
using System;


public class AccessTokenChangedEventArgs : EventArgs
{
    private readonly string _accessToken;

    public AccessTokenChangedEventArgs(string accessToken)
    {
        _accessToken = accessToken;
    }
}
