using System;
using Eltador.AvaloniaTheme;
using Eltador.Common;
using Eltador.License.Services;
using Eltador.License.Utils;

namespace Eltador.Views.Licensing;

/// <summary>
/// Window license for manual windows
/// </summary>
public partial class ManualWindowLicense : WindowLicense
{
	public ManualWindowLicense(
		IChaosSessionManager sessionManager, ICgAuthInfoProvider cgAuthInfoProvider,
		Chaos.Accounts.Services.IChaosAccountManager chaosAccountManager,
		Func<LicenseOverlayControl> overlayControlFactory, ILogger logger)
		: base(sessionManager, cgAuthInfoProvider, chaosAccountManager,
			overlayControlFactory, logger)
	{
	}

	protected override IProductSession CurrentSession => _session;

	public bool IsSessionEngaged => _session?.State == ProductSessionState.Engaged;

	/// <summary>
	/// Registers window with this license, or updates the session only if already registered
	/// </summary>
	public void RegisterOrUpdateWindow(EltadorWindow window, IProductSession session)
	{
		ArgumentNullException.ThrowIfNull(window);

		// A license instance belongs to one window for its lifetime; a second window is rejected
		// rather than silently re-targeted.
		if (Window is not null && Window != window)
			throw new InvalidOperationException(
				"Window license should be single instance per window.");

		// First call attaches the window; later calls only swap sessions, disposing the old one so
		// it is not leaked.
		if (Window is null)
			AttachToWindow(window);
		else
			_session?.Dispose(); // dispose previous session, if there was one

		_session = session;
		// Refreshes the window's license state so it reflects the new session immediately.
		UpdateWindowProperties(null);
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);

		if (disposing)
		{
			// Released after base disposal; cleared so later reads of IsSessionEngaged report
			// false.
			_session?.Dispose();
			_session = null;
		}
	}
}
