/*
 * Carries an account event, read from JSON by its enum name, and its time; a missing field leaves
 * either value null.
 */
using System;
using System.Text.Json.Serialization;

namespace Chaos.Accounts.Ula.Dto;

public class AccountEventResponse
{
    [JsonConverter(typeof(JsonStringEnumConverter<AccountEvent>))]
    public AccountEvent? Event { get; init; }
    public DateTime? Time { get; init; }
}
