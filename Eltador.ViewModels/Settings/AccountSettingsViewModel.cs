/*
 * Drives the account page from the account manager: the manager's state and account changes are
 * posted through the dispatcher and re-raise the four sign-in properties, while the usage-data
 * switches read and write the current settings data directly. Sign-in and sign-out start a wait on
 * StateChanged before calling the manager, then await the call and the wait in turn.
 */
using Chaos.Accounts.Services;
using Eltador.Common.Dispatching;
using Eltador.EltadorSettings;
using Eltador.Integration.Utils;
using Eltador.License.Services;

namespace Eltador.ViewModels.Settings;

/// <summary>
/// The account page: signs in and out through the accounts library, shows the signed-in account,
/// where the licence server is, and the usage-data choices (general settings).
/// </summary>
public sealed class AccountSettingsViewModel : ObservableObject
{
    private readonly IChaosAccountManager  _accountManager;
    private readonly ICgAuthInfoProvider   _cgAuthInfoProvider;
    private readonly ISettingsDataProvider _settingsDataProvider;
    private readonly IDispatcher           _dispatcher;
    /// <summary>
    /// Started once in the constructor; EnsureInitializedAsync hands out this same task, so callers
    /// share one initialization.
    /// </summary>
    private readonly Task                  _initialization;
    private          bool                  _isAuthenticating;

    public AccountSettingsViewModel(IChaosAccountManager accountManager, ICgAuthInfoProvider cgAuthInfoProvider, ISettingsDataProvider settingsDataProvider, IDispatcher dispatcher)
    {
        _accountManager       = accountManager;
        _cgAuthInfoProvider   = cgAuthInfoProvider;
        _settingsDataProvider = settingsDataProvider;
        _dispatcher           = dispatcher;
        _accountManager.StateChanged   += (_, _) => _dispatcher.Post(RaiseAccountChanged);
        _accountManager.AccountChanged += (_, _) => _dispatcher.Post(RaiseAccountChanged);
        _initialization = _accountManager.EnsureInitializedAsync();
    }

    public bool IsUserLoggedIn => _accountManager.State == AccountState.Authenticated;

    public bool IsLoginServiceAvailable => _accountManager.State != AccountState.Unavailable;

    public bool IsAuthenticating
    {
        get => _isAuthenticating;
        private set => SetProperty(ref _isAuthenticating, value);
    }

    /// <summary>
    /// Trim removes the joining space when a name part is empty: first name "Ann" with an empty
    /// last name gives "Ann", and two empty parts give an empty string. The result is null only
    /// when there is no account.
    /// </summary>
    public string? LoggedInUser => _accountManager.Account is { } account ? $"{account.FirstName} {account.LastName}".Trim() : null;

    public string? LoggedInEmailAddress => _accountManager.Account?.Email;

    public Uri? LicenseServerUri => _cgAuthInfoProvider.Settings?.Url;

    public bool IsLicenseServerAvailable => LicenseServerUri is not null;

    /// <summary>
    /// A missing licence server counts as local, so this is true whenever IsLicenseServerAvailable
    /// is false.
    /// </summary>
    public bool IsLicenseServerLocal => LicenseServerUri is null || EndPointUtils.IsLoopbackOrAny(LicenseServerUri.Host);

    public bool SendAnonymizedUsageData
    {
        get => _settingsDataProvider.CurrentSettingsData.GetValue<Setting.SendAnonymizedUsageData, bool>();
        set
        {
            _settingsDataProvider.CurrentSettingsData.SetValue<Setting.SendAnonymizedUsageData, bool>(value);
            // Personalized data needs anonymized data: switching anonymized off also writes false
            // through the personalized setter, which raises its own change.
            if (!value)
            {
                SendPersonalizedUsageData = false;
            }
            RaisePropertyChanged();
        }
    }

    public bool SendPersonalizedUsageData
    {
        get => _settingsDataProvider.CurrentSettingsData.GetValue<Setting.SendPersonalizedUsageData, bool>();
        set
        {
            _settingsDataProvider.CurrentSettingsData.SetValue<Setting.SendPersonalizedUsageData, bool>(value);
            RaisePropertyChanged();
        }
    }

    /// <summary>Completes once the accounts library knows whether somebody is signed in.</summary>
    public Task EnsureInitializedAsync() => _initialization;

    /// <summary>Asks the account agent to sign in and waits until the account is signed in.</summary>
    public async Task LoginAsync(CancellationToken cancellationToken)
    {
        IsAuthenticating = true;
        try
        {
            // The wait starts before LoginAsync so a state change raised while the call runs is
            // not missed; if the account is already signed in, the wait completes at once.
            var signedIn = WaitForStateAsync(signedIn: true, cancellationToken);
            await _accountManager.LoginAsync(cancellationToken);
            await signedIn;
        }
        finally
        {
            // Runs on success, failure and cancellation, so the busy flag is always cleared and
            // the sign-in properties are read again.
            IsAuthenticating = false;
            RaiseAccountChanged();
        }
    }

    /// <summary>Asks the account agent to sign out and waits until nobody is signed in.</summary>
    public async Task LogoutAsync()
    {
        var signedOut = WaitForStateAsync(signedIn: false, CancellationToken.None);
        await _accountManager.LogoutAsync();
        await signedOut;
        RaiseAccountChanged();
    }

    private Task WaitForStateAsync(bool signedIn, CancellationToken cancellationToken)
    {
        // Continuations run asynchronously, so the awaiting login or logout code does not run
        // inside the manager's event raise or inside Check.
        var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        EventHandler<AccountStateChangedEventArgs>? handler = null;
        var registration = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken));

        void Check(AccountState state)
        {
            // Signed in means Authenticated only; any other state, Unavailable included, counts as
            // signed out.
            if ((state == AccountState.Authenticated) != signedIn)
            {
                return;
            }

            // The handler and the cancellation registration are released before completing;
            // TrySetResult keeps a second match, or a match after cancellation, from throwing.
            _accountManager.StateChanged -= handler;
            registration.Dispose();
            tcs.TrySetResult();
        }

        // The handler is assigned before subscribing so Check can remove it by reference; the
        // direct Check after subscribing covers a state that is already the wanted one.
        handler = (_, e) => Check(e.State);
        _accountManager.StateChanged += handler;
        Check(_accountManager.State);
        return tcs.Task;
    }

    private void RaiseAccountChanged()
    {
        RaisePropertyChanged(nameof(IsUserLoggedIn));
        RaisePropertyChanged(nameof(IsLoginServiceAvailable));
        RaisePropertyChanged(nameof(LoggedInUser));
        RaisePropertyChanged(nameof(LoggedInEmailAddress));
    }
}
