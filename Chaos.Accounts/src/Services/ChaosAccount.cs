/*
 * Immutable account record with value equality, so two instances with equal fields compare equal.
 */
namespace Chaos.Accounts.Services;

public record ChaosAccount(
    string Id,
    string Email,
    string FirstName,
    string LastName);
