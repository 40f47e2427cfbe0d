using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Chaos.Accounts.Services;
using Eltador.License.Services;
using Eltador.License.Utils;
using Eltador.ViewModels.Licensing;

namespace Eltador.Views.Licensing;

// Lifetime aligned with the main app window.
public partial class AutoWindowLicense : WindowLicense
{
	private readonly Lock _activeLicenseCheckLock = new();
	private Task _beginLicenseSessionTask = Task.CompletedTask;
	private readonly IShutdownManager _shutdownManager;
	private readonly ILogger _logger;
	private IProductSession? _session;
	private CancellationTokenSource? _activeLicenseCheckCts;

	public AutoWindowLicense(IChaosSessionManager sessionManager, IShutdownManager shutdownManager,
			ILogger logger, ICgAuthInfoProvider cgAuthInfoProvider, IChaosAccountManager chaosAccountManager, Func<LicenseOverlayControl>? overlayControlFactory)
		: base(sessionManager, cgAuthInfoProvider, chaosAccountManager, overlayControlFactory, logger)
	{
		_shutdownManager = shutdownManager;
		_logger = logger;
	}

	protected override IProductSession? CurrentSession => _session;

	public void RegisterWindow(EltadorWindow window)
	{
		ArgumentNullException.ThrowIfNull(window);
		// A second registration would duplicate the event subscriptions and start a second check
		// for the same window.
		if(Window != null)
			throw new InvalidOperationException("Window license should be single instance per window.");

		_shutdownManager.ShutdownRequested += WeakEventHandler.Build<EventArgs>(OnShutdownRequested, WeakSubscriptionLifetime,
			handler => _shutdownManager.ShutdownRequested -= handler);

		ChaosAccountManager.StateChanged += WeakEventHandler.Build<AccountStateChangedEventArgs>(OnAccountStateChanged,
			WeakSubscriptionLifetime, h => ChaosAccountManager.StateChanged -= h);

		AttachToWindow(window);
		_ = PerformLicenseCheckAsync();
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if(disposing)
		{
			ReleaseLicense();
		}
	}

	public void ReleaseLicense()
	{
		// The field is cleared before disposing so CurrentSession never exposes a session that is
		// being disposed.
		var tmp = _session;
		_session = null;

		if(tmp != null)
			tmp.Dispose();

		// Also stops any attempt still running, so a session is not acquired after release.
		_activeLicenseCheckCts?.Cancel();
	}

	public void EnsureLicense()
	{
		// Returns without a check when a session exists or an attempt is already in flight.
		if(_session != null)
			return;

		using(_activeLicenseCheckLock.EnterScope())
		{
			if(_activeLicenseCheckCts != null)
				return;
		}
		_ = PerformLicenseCheckAsync();
	}

	/// <summary>
	/// Close must run on the UI thread, and the shutdown event may be raised from another thread.
	/// </summary>
	private void OnShutdownRequested(object? sender, EventArgs e) => Dispatcher.UIThread.Invoke(() => Window?.Close());

	/// <summary>
	/// Each call replaces the active attempt: an older attempt is cancelled and awaited before this
	/// one starts, so only one BeginSessionAsync is pending at a time and the newest call wins.
	/// </summary>
	private async Task PerformLicenseCheckAsync()
	{
		_logger.LogInformation("Performing License Check...");

		CancellationTokenSource? activeCts = null;
		var activeTask = Task.CompletedTask;
		var thisCallCts = new CancellationTokenSource();
		try
		{
			using(_activeLicenseCheckLock.EnterScope())
			{
				if(_activeLicenseCheckCts is {} cts)
				{
					_logger.LogInformation("Found ongoing license session operation.");
					activeCts = cts;
					activeTask = _beginLicenseSessionTask;
				}

				_activeLicenseCheckCts = thisCallCts;
				// Reset so a caller arriving before the new task is stored waits on nothing stale.
				_beginLicenseSessionTask = Task.CompletedTask;
			}

			if(activeCts != null)
			{
				_logger.LogInformation("Cancelling ongoing license session operation...");
				activeCts.Cancel();
				// Now, it's possible acquiring a license session is very close to success.
				// Waiting for the currently active operation to finish at least ensures we
				// retain the inflated connection from it, even if the second attempt fails
				// for some reason.
				try
				{
					_logger.LogInformation("Waiting for ongoing license session operation to complete...");
					await activeTask;
				}
				catch
				{
					// Ignore any exception here - the other operation deals with this via its _beginLicenseSessionTask
					// and establishes a compatible end state.
				}
			}

			// The task is stored only after the previous attempt has finished, so a later caller
			// awaiting _beginLicenseSessionTask waits for this attempt rather than the one already
			// awaited.
			var beginSessionTask = BeginSessionAsync(thisCallCts.Token);
			using(_activeLicenseCheckLock.EnterScope())
				_beginLicenseSessionTask = beginSessionTask;
			try
			{
				await beginSessionTask;
			}
			finally
			{
				using(_activeLicenseCheckLock.EnterScope())
				{
					// A newer call may already have swapped in its own source; clearing only our
					// own keeps that newer attempt marked as active for EnsureLicense.
					if(_activeLicenseCheckCts == thisCallCts)
						_activeLicenseCheckCts = null;
				}
			}
		}
		finally
		{
			thisCallCts?.Dispose();
		}
	}

	private async Task BeginSessionAsync(CancellationToken cancellationToken)
	{
		_logger.LogInformation("Beginning License Session...");

		// Callers must clear _session first; RetryLicenseCheckAsync disposes and nulls it before
		// starting a new check.
		if(_session != null)
			throw new InvalidOperationException("Session already exists.");

		using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
		// Note: If license service is starting up in the background when BeginSessionAsync is called
		// it will block until the startup is complete. So timeout may be hit before actually attempting
		// to open a session - that's expected in a delayed startup scenario - it means opening the session
		// just failed because service wasn't ready yet so retry after a delay is appropriate.
		cts.CancelAfter(LicenseTimeout.Default);
		try
		{
			_logger.LogInformation($"Calling {nameof(IChaosSessionManager)}.{nameof(IChaosSessionManager.BeginSessionAsync)}('{ProductId.Eltador}')...");
			_session = await SessionManager.BeginSessionAsync(ProductId.Eltador, cts.Token);
			_logger.LogInformation($"{nameof(IChaosSessionManager)}.{nameof(IChaosSessionManager.BeginSessionAsync)}" +
					$"('{ProductId.Eltador}') successfully returned {nameof(IProductSession)} with ProductId: {_session?.ProductId}" +
					$"; State: {_session?.State}; Error: {_session?.Error};");
		}
		catch(OperationCanceledException)
		{
			// License session engagement was canceled due to one of the following:
			// - License service was not started
			// - CancellationToken was canceled manually (we should start the license session)
			// - LicenseTimeout passed without license service having responded
			_logger.LogWarning("License session engagement was canceled.");
		}
		catch(Exception ex)
		{
			_logger.LogException(ex);
			throw;
		}
		finally
		{
			// Runs on success, cancellation and failure alike so the window always reflects the
			// latest session state.
			UpdateWindowProperties(null);
		}
	}

	private async Task RetryLicenseCheckAsync()
	{
		await Task.Delay(LicenseTimeout.RetryDelay);
		_session?.Dispose();
		_session = null;
		await PerformLicenseCheckAsync();
	}
}
