/*
 * Backs the upload management view: it keeps the project entries in step with the names it is
 * given, tracks the selected project name, and reads sign-in state from the authentication
 * manager. The migration banner shows only while three things hold together: the user is signed
 * in, the migration provider reported at least one upload to move, and the prompt setting is still
 * true. The properties are computed, so sign-in changes, the dismiss command and the background
 * load each re-raise the ones they affect.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Eltador.Account.Authentication;
using Eltador.EltadorSettings;
using Eltador.ViewModels.UploadsMigration;

namespace Eltador.ViewModels.Uploads;

/// <summary>
/// Upload management: the projects that have uploads (or are open), the selected one, whether the
/// user is signed in, and the banner that suggests moving older uploads to the account's cloud.
/// </summary>
public sealed class UploadManagementViewModel : ObservableObject
{
    private readonly IAuthenticationManager        _authenticationManager;
    private readonly ISettingsDataProvider         _settingsDataProvider;
    private readonly IUploadsMigrationDataProvider _migrationDataProvider;
    private          string?                       _selectedProject;
    private          bool                          _hasMigrationData;

    public UploadManagementViewModel(IAuthenticationManager authenticationManager, ISettingsDataProvider settingsDataProvider, IUploadsMigrationDataProvider migrationDataProvider, string uploadsUri)
    {
        _authenticationManager = authenticationManager;
        _settingsDataProvider  = settingsDataProvider;
        _migrationDataProvider = migrationDataProvider;
        UploadsUri             = uploadsUri;
        DismissMigrationSuggestion = new RelayCommand(_ =>
        {
            // Clearing the setting turns the banner off; the notification is needed because
            // IsMigrationSuggested reads the setting on every get rather than keeping it.
            _settingsDataProvider.CurrentSettingsData.SetValue<Setting.PromptToMigrateUploads, bool>(false);
            RaisePropertyChanged(nameof(IsMigrationSuggested));
        });
        _authenticationManager.AuthenticationStatusChanged += _ =>
        {
            RaisePropertyChanged(nameof(UserIsLoggedIn));
            RaisePropertyChanged(nameof(IsLogInRequired));
            RaisePropertyChanged(nameof(IsMigrationSuggested));
        };
        // Started without awaiting, so construction does not wait on the fetch; until it finishes,
        // and for good if it fails, _hasMigrationData stays false and no banner is shown.
        _ = LoadMigrationDataAsync();
    }

    public ObservableCollection<UploadManagementProjectViewModel> Projects { get; } = [];

    public string? SelectedProject
    {
        get => _selectedProject;
        set => SetProperty(ref _selectedProject, value);
    }

    public bool UserIsLoggedIn => _authenticationManager.AuthenticationStatus == AuthenticationStatus.Authenticated;

    public bool IsLogInRequired => !UserIsLoggedIn;

    public bool IsMigrationSuggested => UserIsLoggedIn && _hasMigrationData && _settingsDataProvider.CurrentSettingsData.GetValue<Setting.PromptToMigrateUploads, bool>();

    public ICommand DismissMigrationSuggestion { get; }

    public string UploadsUri { get; }

    /// <summary>Brings the list in line with the given project names: adds the new ones, drops the gone ones.</summary>
    public void OnProjectsChanged(IEnumerable<string> projectNames)
    {
        // The set drops duplicate names, so each name gets one entry. Example: entries [A, B] and
        // names {B, C, C} leave [B, C], with B keeping its existing view model and its
        // ContainsMigrationReadyContent value.
        var names = new HashSet<string>(projectNames);
        // The removals are copied to a list first because removing from Projects while enumerating
        // it would throw.
        foreach (var gone in Projects.Where(p => !names.Contains(p.Name)).ToList())
        {
            Projects.Remove(gone);
        }

        foreach (var name in names.Where(n => Projects.All(p => p.Name != n)))
        {
            Projects.Add(new UploadManagementProjectViewModel(name));
        }
    }

    private async Task LoadMigrationDataAsync()
    {
        try
        {
            _hasMigrationData = (await _migrationDataProvider.GetAllMigrationDataAsync()).HasData;
            RaisePropertyChanged(nameof(IsMigrationSuggested));
        }
        catch
        {
            // without the counts nothing is suggested
        }
    }
}
