using Chaos.Accounts.Services;

namespace Eltador.Views.Licensing;

public partial class AutoWindowLicense
{
	/// <summary>
	/// A sign-in or sign-out can change which licence the account holds, so the check runs again.
	/// </summary>
	private void OnAccountStateChanged(object? sender, AccountStateChangedEventArgs e) => _ = RetryLicenseCheckAsync();
}
