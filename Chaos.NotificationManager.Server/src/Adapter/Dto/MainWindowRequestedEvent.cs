/*
 * Asks for the inbox to be opened next to a host window, at a placement rect and theme. The
 * outcome goes back through a task completion source supplied by the caller; disposing the event
 * without an outcome reports the window as not opened.
 */
using System;
using System.Threading.Tasks;

namespace Chaos.NotificationManager.Adapter.Dto;

public sealed class MainWindowRequestedEvent(TaskCompletionSource<bool> opened)
	: IProductEvent,
	  IDisposable
{
	/// <summary>The window handle of the host's main window.</summary>
	public required long WindowHandle { get; init; }

	public required PlacementRect PlacementRect { get; init; }
	public required Theme Theme { get; init; }

	/// <summary>
	/// Only the first NotifyCompleted or NotifyCanceled counts.
	/// </summary>
	public bool NotifyCompleted() => opened.TrySetResult(true);

	public bool NotifyCanceled() => opened.TrySetResult(false);

	public void Dispose() => NotifyCanceled();
}
