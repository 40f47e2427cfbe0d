/*
 * Request body that switches to the account with the given email, optionally for one app id.
 */
namespace Chaos.Accounts.Ula.Dto;

public class SwitchAccountRequest
{
    public required string AccountEmail { get; init; }
    public string? AppId { get; init; }
}
