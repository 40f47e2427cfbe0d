/*
 * Keys the HTTP providers are registered under: whether a provider adds the signed-in user's
 * credentials.
 */
namespace Chaos.WebServices;

public enum Authorization
{
    No,
    Yes,
    NotificationManagerUserProvider,

    // Other names the accounts code (016) uses for the same two keys.
    None = No,
    NoAuthorization = No,
    Unauthenticated = No,
    Authenticated = Yes
}
