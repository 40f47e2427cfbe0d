/*
 * Holds one account's id, email and optional names as JSON data; Active starts as true and only
 * code in this assembly can change it.
 */
namespace Chaos.Accounts.Ula.Dto;

public class AccountDetailsResponse
{
    public required string Uuid { get; init; }

    public bool Active { get; internal set; } = true;

    public required string Email { get; init; }

    public string? FirstName { get; init; }
    public string? LastName { get; init; }
}
