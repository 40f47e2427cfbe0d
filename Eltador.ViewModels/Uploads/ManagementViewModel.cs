using Eltador.Account.Authentication;
using Eltador.Common.Dispatching;

namespace Eltador.ViewModels.Uploads;

/// <summary>
/// A list of the account's uploads of one kind: the projects they belong to, whether the user is
/// signed in, and a reload from the service.
/// </summary>
public abstract class ManagementViewModel : ObservableObject, IDisposable
{
    private readonly IAuthenticationManager _authenticationManager;
    private readonly IDispatcher            _dispatcher;
    private          IReadOnlyList<string>  _projects = [];

    protected ManagementViewModel(IAuthenticationManager authenticationManager, IDispatcher dispatcher)
    {
        _authenticationManager = authenticationManager;
        _dispatcher            = dispatcher;
        _authenticationManager.AuthenticationStatusChanged += OnAuthenticationStatusChanged;
    }

    public bool IsUserLoggedIn => _authenticationManager.AuthenticationStatus == AuthenticationStatus.Authenticated;

    /// <summary>The names of the projects that have uploads of this kind, each once.</summary>
    public IReadOnlyList<string> Projects
    {
        get => _projects;
        protected set => SetProperty(ref _projects, value);
    }

    public abstract Task RefreshAsync();

    public virtual void Dispose() => _authenticationManager.AuthenticationStatusChanged -= OnAuthenticationStatusChanged;

    /// <summary>A new sign-in state reloads the list on the UI thread: the account's uploads come or go with it.</summary>
    private void OnAuthenticationStatusChanged(AuthenticationStatus status) => _dispatcher.Post(() =>
    {
        RaisePropertyChanged(nameof(IsUserLoggedIn));
        _ = RefreshAsync();
    });
}
