/*
 * Stand-in for the local account agent: the one account it signs in.
 */
namespace UlaAgent;

public sealed record UlaAccount(string Uuid, string Email, string FirstName, string LastName);
