/*
 * How important a notification is, in rising order; Critical is another name for Error.
 */
namespace Chaos.NotificationManager;

public enum Severity
{
    Info,
    Warning,
    Error,
    Critical = Error
}
