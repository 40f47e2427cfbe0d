/*
 * Reply that carries the single URL returned for a logout.
 */
namespace Chaos.Accounts.Ula.Dto;

public class LogoutUrlResponse
{
    public required string Url { get; init; }
}
