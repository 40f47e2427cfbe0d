/*
 * Request body for a login; every field is optional and stays null when unset.
 */
namespace Chaos.Accounts.Ula.Dto;

public class LoginAccountRequest
{
    public string? AppId { get; init; }
    public string? ContinueUrl { get; init; }
    public string? Prompt { get; init; }
}
