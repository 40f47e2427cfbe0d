/*
 * A notification the service can show as a toast. The host answers with RequestToastWindowAsync,
 * naming its window and where the toast goes; ToastOpened follows when the service opened it.
 */
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

public class ToastReceivedEventArgs : EventArgs
{
	private readonly Func<long, AnchorPoint, Point, Theme, CancellationToken, Task<bool>> _requestToastWindow;

	internal ToastReceivedEventArgs(Func<long, AnchorPoint, Point, Theme, CancellationToken, Task<bool>> requestToastWindow)
	{
		_requestToastWindow = requestToastWindow;
	}

	public required String Id { get; init; }
	public required String Topic { get; init; }
	public required NotificationSeverity Severity { get; init; }

	/// <summary>
	/// Returns whether the service opened the toast.
	/// </summary>
	public Task<bool> RequestToastWindowAsync(Int64 targetWindowHandle, AnchorPoint anchorPoint, Point offset,
		Theme theme, CancellationToken cancellationToken = default)
		=> _requestToastWindow(targetWindowHandle, anchorPoint, offset, theme, cancellationToken);
}
