/*
 * Request body for a logout, with an optional app id and continue URL.
 */
namespace Chaos.Accounts.Ula.Dto;

public class LogoutAccountRequest
{
    public string? AppId { get; init; }
    public string? ContinueUrl { get; init; }
}
