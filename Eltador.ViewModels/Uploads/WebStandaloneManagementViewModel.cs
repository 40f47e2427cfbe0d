/*
 * Keeps a newest-first list of the account's web exports, with a filtered view over the same
 * collection, and rebuilds the project names after every change to that list. Delete and replace
 * change the list only after the service call returns, so a failing call leaves it as it was.
 */
using System.Collections.ObjectModel;
using Eltador.Account.Authentication;
using Eltador.Collections;
using Eltador.Common.Dispatching;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone.Dto;

namespace Eltador.ViewModels.Uploads;

/// <summary>The account's web exports through the web-standalone service: list, delete, replace.</summary>
public sealed class WebStandaloneManagementViewModel : ManagementViewModel
{
    private readonly IAccountWebStandaloneClient _client;

    public WebStandaloneManagementViewModel(IAccountWebStandaloneClient client, IAuthenticationManager authenticationManager, IDispatcher dispatcher) : base(authenticationManager, dispatcher)
    {
        _client                = client;
        FilteredWebStandalones = new FilteredObservableCollectionView<WebStandaloneViewModel>(WebStandalones);
    }

    public ObservableCollection<WebStandaloneViewModel> WebStandalones { get; } = [];

    public FilteredObservableCollectionView<WebStandaloneViewModel> FilteredWebStandalones { get; }

    /// <summary>Reloads the account's web exports; signed out, the list is empty.</summary>
    public override async Task RefreshAsync()
    {
        // Signed out, the service is not called at all and the list ends up empty.
        var packages = IsUserLoggedIn ? await _client.GetAllAsync() : [];
        WebStandalones.Clear();
        foreach (var package in packages.OrderByDescending(p => p.CreateTime))
        {
            WebStandalones.Add(new WebStandaloneViewModel(package));
        }
        UpdateProjects();
    }

    public async Task DeleteStandaloneAsync(WebStandaloneViewModel standalone, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        await _client.DeleteAsync(standalone.Id);
        // Removal matches by Id, since WebStandaloneViewModel compares by Id.
        WebStandalones.Remove(standalone);
        UpdateProjects();
    }

    /// <summary>Puts the source export's content under the target's link; returns the target as it is now.</summary>
    public async Task<WebStandaloneViewModel> ReplaceStandaloneAsync(WebStandaloneViewModel source, WebStandaloneViewModel target)
    {
        var details = await _client.ReplaceUploadAsync(new ReplaceAccountPackageRequest { SourceGuid = source.Id, TargetGuid = target.Id });
        var replaced = new WebStandaloneViewModel(details);
        // Example: [S, T] becomes [T] and then [R], R taking T's place so the list order is kept;
        // if T is no longer listed, R is returned but not added.
        WebStandalones.Remove(source);
        var index = WebStandalones.IndexOf(target);
        if (index >= 0)
        {
            WebStandalones[index] = replaced;
        }
        UpdateProjects();
        return replaced;
    }

    /// <summary>
    /// Distinct names in list order, so the newest export's project comes first.
    /// </summary>
    private void UpdateProjects() => Projects = WebStandalones.Select(s => s.ProjectName).Distinct().ToList();
}
