/*
 * Keys the HTTP providers are registered under: whether a provider adds the signed-in user's
 * credentials.
 */
namespace Chaos.WebServices;

public enum Authorization
{
    No,
    Yes,
    NotificationManagerUserProvider
}
