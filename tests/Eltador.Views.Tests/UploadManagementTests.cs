/*
 * Drives the account's web-export management through the container that TestViews.StartAsync
 * builds. Three packages are uploaded with the account client to the server StartAsync started,
 * and WebStandaloneManagementViewModel then lists, filters, replaces and deletes them. The
 * signed-in manager and the HttpProviders registration are test registrations, which StartAsync
 * adds after GuiModule. Each step's assertions build on the state the previous step left, so the
 * order of calls matters.
 */
using Autofac;
using Avalonia.Headless.XUnit;
using Eltador.Account.Authentication;
using Eltador.Authentication;
using Eltador.Network;
using Eltador.ViewModels.Uploads;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone.Dto;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The account's web exports listed, replaced and deleted through the web-standalone stand-in.</summary>
public class UploadManagementTests
{
    /// <summary>
    /// Always reports Authenticated. Its status event accepts handlers and drops them, so no status
    /// change is ever raised.
    /// </summary>
    internal sealed class SignedIn : IAuthenticationManager
    {
        public AuthenticationStatus AuthenticationStatus => AuthenticationStatus.Authenticated;

        public event Action<AuthenticationStatus>? AuthenticationStatusChanged { add { } remove { } }
    }

    [AvaloniaFact]
    public async Task WebExportsAreListedByProjectReplacedAndDeleted()
    {
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(new SignedIn()).As<IAuthenticationManager>();
            // HttpProviders is built over the container's own IHttpProvider, with a second
            // argument that always returns "user-a".
            b.Register(c => new HttpProviders(c.Resolve<IHttpProvider>(), _ => Task.FromResult<string?>("user-a"))).As<IHttpProviders>();
        });
        var client = views.Container.Resolve<IAccountWebStandaloneClient>();
        // Each upload takes three calls in this order: request a target, send two bytes to its
        // URL, then finish with the package data. The project names set here drive the Projects
        // and filter checks below.
        async Task UploadAsync(string project, string title)
        {
            var target = await client.RequestUploadAsync();
            await client.UploadAsync(target.UploadUrl, [1, 2], null!);
            await client.FinishUploadAsync(target.Id, new AccountUploadPackageData { ProjectName = project, EltadorVersion = "26.1", Title = title });
        }
        await UploadAsync("House", "first");
        await UploadAsync("House", "second");
        await UploadAsync("Office", "third");

        var viewModel = views.Container.Resolve<WebStandaloneManagementViewModel>();
        await viewModel.RefreshAsync();
        Assert.Equal(3, viewModel.WebStandalones.Count);
        // Two House uploads and one Office upload give three entries but only two project names.
        // Order makes the check independent of listing order.
        Assert.Equal(["House", "Office"], viewModel.Projects.Order());

        viewModel.FilteredWebStandalones.Filter(s => s.ProjectName == "House");
        Assert.Equal(2, viewModel.FilteredWebStandalones.Count);

        var house = viewModel.WebStandalones.Where(s => s.ProjectName == "House").ToArray();
        // The window comes from an Autofac delegate factory that takes the item and the management
        // view model. Showing and closing it only checks that it opens.
        var replaceWindow = views.Container.Resolve<Func<WebStandaloneViewModel, WebStandaloneManagementViewModel, Settings.Account.WebStandaloneReplaceWindow>>()(house[0], viewModel);
        replaceWindow.Show();
        Assert.True(replaceWindow.IsVisible);
        replaceWindow.Close();
        // Replacing house[0] with house[1] leaves 3 - 1 = 2 entries, and the returned entry is
        // among them.
        var replaced = await viewModel.ReplaceStandaloneAsync(house[0], house[1]);
        Assert.Equal(2, viewModel.WebStandalones.Count);
        Assert.Contains(replaced, viewModel.WebStandalones);

        await viewModel.DeleteStandaloneAsync(viewModel.WebStandalones.Single(s => s.ProjectName == "Office"), CancellationToken.None);
        // Deleting the only Office entry drops Office from Projects without a refresh.
        Assert.Equal(["House"], viewModel.Projects);
        await viewModel.RefreshAsync();
        // A fresh listing from the server keeps only the replacement's id.
        Assert.Equal([replaced.Id], viewModel.WebStandalones.Select(s => s.Id));
    }
}
