/*
 * Wraps the collection of account details returned in one list reply.
 */
using System;
using System.Collections.Generic;

namespace Chaos.Accounts.Ula.Dto;

public class ListAccountResponse
{
    public required IReadOnlyCollection<AccountDetailsResponse> Accounts { get; init; } = Array.Empty<AccountDetailsResponse>();
}
