/*
 * Exposes an account icon that follows the authentication status. Two icons are loaded from
 * embedded assets the first time each is read, and then reused. A status-change handler announces
 * a change to CurrentAccountIcon, which picks between the two icons on each read.
 */
using System;
using Avalonia.Controls;
using Avalonia.Platform;
using Eltador.Account.Authentication;

namespace Eltador.Views.Settings.Account;

/// <summary>
/// Provides the account icons matching the current authentication status.
/// </summary>
internal sealed class AccountIconProvider : ObservableObject
{
    private const string AccountYesPath = "avares://Eltador.Views/Resources/Account_Yes.ico";
    private const string AccountNoPath = "avares://Eltador.Views/Resources/Account_No.ico";

    /// <summary>
    /// Each field is null until its getter first runs; later reads return the same instance.
    /// </summary>
    private WindowIcon? _authenticatedIcon;
    private WindowIcon? _unauthenticatedIcon;

    private readonly IAuthenticationManager _authenticationManager;

    public WindowIcon AuthenticatedIcon
    {
        get
        {
            if (_authenticatedIcon == null)
            {
                // The stream is disposed when this block ends, after the WindowIcon constructor
                // has returned.
                using var stream = AssetLoader.Open(new Uri(AccountYesPath));
                _authenticatedIcon = new WindowIcon(stream);
            }
            return _authenticatedIcon;
        }
    }

    public WindowIcon UnauthenticatedIcon
    {
        get
        {
            if (_unauthenticatedIcon == null)
            {
                using var stream = AssetLoader.Open(new Uri(AccountNoPath));
                _unauthenticatedIcon = new WindowIcon(stream);
            }
            return _unauthenticatedIcon;
        }
    }

    public AccountIconProvider(IAuthenticationManager authenticationManager)
    {
        _authenticationManager = authenticationManager;
        // The handler ignores the event argument and only announces the derived property; the
        // status is read again on the next get.
        _authenticationManager.AuthenticationStatusChanged += _ => RaisePropertyChanged(nameof(CurrentAccountIcon));
    }

    /// <summary>
    /// Any status other than Authenticated yields the unauthenticated icon.
    /// </summary>
    public WindowIcon CurrentAccountIcon
        => _authenticationManager.AuthenticationStatus == AuthenticationStatus.Authenticated
            ? AuthenticatedIcon
            : UnauthenticatedIcon;
}
