/*
 * Asks for a toast window to be opened on a host window at an anchor, offset and theme. The
 * outcome goes back through a task completion source supplied by the caller. The handler must call
 * NotifyCompleted or NotifyCanceled before Dispose.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Chaos.NotificationManager.Adapter.Dto;

public sealed class ToastWindowRequestedEvent
	: IProductEvent,
	  IDisposable
{
	private readonly TaskCompletionSource<bool> opened;

	public ToastWindowRequestedEvent(TaskCompletionSource<bool> opened)
	{
		this.opened = opened;
	}

	/// <summary>The window handle of the host's main window.</summary>
	public required long TargetWindowHandle { get; init; }

	public required string ToastId { get; init; }
	public required AnchorPoint AnchorPoint { get; init; }
	public required Point Offset { get; init; }
	public required Theme Theme { get; init; }

	/// <summary>
	/// TrySetResult returns false once any result or failure is set, so only the first call counts.
	/// </summary>
	public bool NotifyCompleted() => this.opened.TrySetResult(true);

	public bool NotifyCanceled() => this.opened.TrySetResult(false);

	public void Dispose()
	{
		if (this.opened.Task.IsCompleted)
		{
			return;
		}

		var cause = new InvalidOperationException(
			"The event was disposed, but no result was provided. "
			+ "Please ensure to call NotifyCompleted() or NotifyCanceled() before disposing this event."
		);

		// Gives the exception a stack trace here, since it reaches the task without being thrown.
		ExceptionDispatchInfo.SetCurrentStackTrace(source: cause);

		// Throws only when this call set the failure; a second Dispose returns early because the
		// task is complete.
		if (this.opened.TrySetException(exception: cause))
		{
			ExceptionDispatchInfo.Throw(source: cause);
		}
	}
}
