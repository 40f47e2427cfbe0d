/*
 * Names, by handle, the host window a toast was opened on or closed from.
 */
namespace Chaos.NotificationManager;

public class ToastDisplayEventArgs : EventArgs
{
	public required long TargetWindowHandle { get; init; }
}
