/*
 * Describes the active account and its access token; the token expiry arrives as Unix seconds and
 * is read as a UTC DateTime.
 */
using System;
using System.Text.Json.Serialization;
using Chaos.Accounts.Ula.Serialization;

namespace Chaos.Accounts.Ula.Dto;

public class ActiveAccountResponse
{
    public required string AccessToken { get; init; }

    [JsonConverter(typeof(UnixSecondsDateTimeConverter))]
    public DateTime AccessTokenExpiry { get; init; }

    public required AccountDetailsResponse AccountDetails { get; init; }
}
