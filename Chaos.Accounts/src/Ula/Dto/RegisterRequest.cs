/*
 * Request body that registers an app id with an address; both are required.
 */
namespace Chaos.Accounts.Ula.Dto;

public class RegisterRequest
{
    public required string AppId { get; init; }

    public required string Address { get; init; }
}
