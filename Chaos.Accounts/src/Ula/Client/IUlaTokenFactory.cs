/*
 * Creates a token string for an issuer, valid for the given duration.
 */
using System;

namespace Chaos.Accounts.Ula.Client;

public interface IUlaTokenFactory
{
    string CreateToken(string issuer, TimeSpan expirationDuration);
}
