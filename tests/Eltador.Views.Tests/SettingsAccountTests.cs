/*
 * Drives the account settings window on the headless Avalonia platform. Each test builds the view
 * container through StartAsync with its own Autofac registrations, raises a CAD request through
 * FakeCad.Raise, waits for AccountSettingsWindow, and then acts on its controls and view models.
 * The first test seeds account panoramas, a web standalone upload and a local panorama through the
 * same clients and list the window reads. It then checks listing, link copying, deleting and
 * removing. The second test starts a UlaAgentServer over a temporary folder and checks that
 * signing in and out switches the account forms. The private helpers poll the UI with WaitFor
 * until a control, window or state appears.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Chaos.Accounts.Utils;
using Chaos.Diagnostics;
using Chaos.FileSystem;
using Eltador.Account.Authentication;
using Eltador.Authentication;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Network;
using Eltador.Panorama.Client;
using Eltador.Panorama.Dto;
using Eltador.ViewModels.Panorama;
using Eltador.ViewModels.Uploads;
using Eltador.Views.Settings.Account;
using Eltador.WebStandalone.Client;
using Eltador.WebStandalone.Dto;
using SkiaSharp;
using UlaAgent;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The account window the plug-in's upload-management and user-area requests open: the account's uploads from the web stand-in, signing in and out through the account agent.</summary>
public class SettingsAccountTests
{
    /// <summary>
    /// Seeds one cloud panorama, one local panorama and one web standalone. It then checks both
    /// lists, Copy link, deleting the local panorama with its image file, and removing the cloud
    /// one. Finally it checks that a user-area request switches tabs in the same window.
    /// </summary>
    [AvaloniaFact]
    public async Task UploadManagementRequestOpensTheAccountWindowOnTheProjectsUploadsCopiesACloudPanoramasLinkAndDeletesALocalPanorama()
    {
        // A fresh temp folder per run keeps the local panorama list and the image file separate
        // between runs.
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The test registers this same LocalPanoramas object below, so the window and the
        // assertions work on one list persisted to Panoramas.json in the temp folder.
        var localPanoramas = new LocalPanoramas(Path.Combine(folder, "Panoramas.json"));
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House" });
        await using var views = await StartAsync(b =>
        {
            // UploadManagementTests.SignedIn is registered as the authentication manager for the
            // account clients.
            b.RegisterInstance(new UploadManagementTests.SignedIn()).As<IAuthenticationManager>();
            // Wraps the resolved IHttpProvider with a function that always yields user-a. The
            // uploads made here and the window's later queries go through the same providers.
            b.Register(c => new HttpProviders(c.Resolve<IHttpProvider>(), _ => Task.FromResult<string?>("user-a"))).As<IHttpProviders>();
            b.RegisterInstance(localPanoramas);
        }, document);

        // The same JPEG bytes serve as the image, the thumbnail and the local file.
        var image = Jpeg();
        var panoramas = views.Container.Resolve<IPanoramaClient>();
        // The panorama client's order is: request an upload, put the image and the thumbnail to
        // the two URLs it returns, then finish with metadata under the same Guid.
        var upload = await panoramas.RequestAccountPanoramaUploadAsync();
        await panoramas.UploadPanoramaImageAsync(image, upload.ImageUploadUrl, new Progress<ByteCountProgress>(), default);
        await panoramas.UploadPanoramaImageAsync(image, upload.ThumbnailUploadUrl, new Progress<ByteCountProgress>(), default);
        await panoramas.FinishAccountPanoramaUploadAsync(new AccountPanoramaMetaData { PanoramaGuid = upload.Guid, ProjectName = "House", Width = 64, Height = 32, CreatedAt = DateTime.UtcNow });
        var standalones = views.Container.Resolve<IAccountWebStandaloneClient>();
        // The web standalone client follows the same request, upload, finish order. The target's
        // Id is later matched in WebStandaloneManagement.
        var target = await standalones.RequestUploadAsync();
        await standalones.UploadAsync(target.UploadUrl, [1, 2], null!);
        await standalones.FinishUploadAsync(target.Id, new AccountUploadPackageData { ProjectName = "House", EltadorVersion = "26.1", Title = "web" });
        var imagePath = Path.Combine(folder, "local.jpg");
        File.WriteAllBytes(imagePath, image);
        // This local entry points at the image just written, so deleting it later must also delete
        // local.jpg.
        localPanoramas.Add(new LocalPanorama(Guid.NewGuid(), "House", DateTime.UtcNow, false, 64, 32, imagePath));

        // The upload-management request must open the window with UploadManagementTab already
        // selected.
        FakeCad.Raise(views.Cad.UploadManagement, nameof(ICadUploadManagement.OpenUploadManagementDialogRequested));
        var window = await WaitForWindow<AccountSettingsWindow>();
        Assert.True(window.GetLogicalDescendants().OfType<TabItem>().Single(t => t.Name == "UploadManagementTab").IsSelected);
        var panoramaManagement = await WaitForDescendant<PanoramaManagement>(window);
        // Expects exactly two entries: the finished cloud panorama and the local one.
        await WaitFor(() => panoramaManagement.ViewModel.FilteredPanoramas.Count == 2);
        // The cloud entry is the one with IsInCloud and a ViewLink. Assert.Single fails if none or
        // several match.
        var cloud = Assert.Single(panoramaManagement.ViewModel.FilteredPanoramas, p => p.IsInCloud && p.ViewLink != null);
        var tile = await WaitForDescendant<PanoramaTile>(window, t => t.DataContext == cloud);
        // The tile's actions live in a Popup, which is opened directly. Its menu icon is the one
        // ClickableIcon whose Flyout is a MenuFlyout.
        var popup = tile.GetVisualDescendants().OfType<Popup>().Single();
        popup.Open();
        var kebab = popup.Child!.GetLogicalDescendants().OfType<ClickableIcon>().Single(i => i.Flyout is MenuFlyout);
        kebab.Flyout!.ShowAt(kebab);
        var copyLink = ((MenuFlyout)kebab.Flyout).Items.OfType<MenuItem>().Single(i => Equals(i.Header, Localization.Panorama.CopyPanoramaLink_Title));
        // The command is executed only once CanExecute has turned true.
        await WaitFor(() => copyLink.Command!.CanExecute(null));
        copyLink.Command!.Execute(null);
        // The clipboard is read inside the polled predicate until it holds the cloud entry's link.
        await WaitFor(() => window.Clipboard!.GetTextAsync().Result == cloud.ViewLink);
        var webStandalones = await WaitForDescendant<WebStandaloneManagement>(window);
        // SingleOrDefault yields null while the list is empty or has several items, so the wait
        // goes on until exactly the finished upload is listed.
        await WaitFor(() => webStandalones.ViewModel.FilteredWebStandalones.SingleOrDefault()?.Id == target.Id);

        // Panoramas is the full list. The local entry is the only one there that is not in the
        // cloud.
        var local = panoramaManagement.ViewModel.Panoramas.Single(p => !p.IsInCloud);
        // The routed command takes the panorama as parameter and the PanoramaManagement control as
        // target. The confirmation it leads to is owned by the window.
        PanoramaManagement.DeletePanoramaCommand.Execute(local, panoramaManagement);
        await ConfirmAsync(window, Localization.Miscellaneous.Generic_Delete_Button);
        await WaitFor(() => panoramaManagement.ViewModel.Panoramas.Count == 1);
        // Deleting must remove both the LocalPanoramas entry and the image file on disk.
        Assert.Empty(localPanoramas.Panoramas);
        Assert.False(File.Exists(imagePath));

        // With the local entry gone, Single picks the remaining cloud panorama.
        PanoramaManagement.RemovePanoramaFromCloudCommand.Execute(panoramaManagement.ViewModel.Panoramas.Single(), panoramaManagement);
        await ConfirmAsync(window, Localization.Miscellaneous.Generic_Remove_Button);
        await WaitFor(() => panoramaManagement.ViewModel.Panoramas.Count == 0);
        // The account's list on the server must be empty too, not only the view model.
        Assert.Empty(await panoramas.GetAllAccountPanoramasAsync());

        // OpenUserAreaRequested must select AccountTab. WaitForWindow returning the same instance
        // shows no second account window was opened.
        FakeCad.Raise(views.Cad.License, nameof(ICadLicense.OpenUserAreaRequested));
        await WaitFor(() => window.GetLogicalDescendants().OfType<TabItem>().Single(t => t.Name == "AccountTab").IsSelected);
        Assert.Same(window, await WaitForWindow<AccountSettingsWindow>());
    }

    /// <summary>
    /// Signs in through the agent server and out again, checking that the account page swaps
    /// between the login and account forms.
    /// </summary>
    [AvaloniaFact]
    public async Task SignInAndSignOutThroughTheAccountAgentChangeTheAccountPage()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The server and AgentFiles share this temp folder, so the accounts code reading through
        // AgentFiles sees this server.
        await using var agent = new UlaAgentServer(folder, new UlaAccount("0d9c4f3a-7b21-4e65-8c0f-5a1e2b3c4d5e", "jane@example.test", "Jane", "Doe"));
        await agent.StartAsync();
        await using var views = await StartAsync(b =>
            b.Register(c => new UlaInfoProvider(new AgentFiles(folder), c.Resolve<ILogSource>())).As<IUlaInfoProvider>().SingleInstance());

        FakeCad.Raise(views.Cad.License, nameof(ICadLicense.OpenUserAreaRequested));
        var window = await WaitForWindow<AccountSettingsWindow>();
        var forms = window.FindControl<TabControl>("LoginFormTabs")!;
        var loginForm = window.FindControl<StackPanel>("LoginForm")!;
        var accountForm = window.FindControl<StackPanel>("ManageAccountForm")!;
        Button? login = null;
        // The login button is the first Button in LoginForm that is not a HyperlinkButton. It is
        // polled for because the form's buttons may not exist yet.
        await WaitFor(() => (login = loginForm.GetVisualDescendants().OfType<Button>().FirstOrDefault(b => b is not Eltador.AvaloniaTheme.HyperlinkButton)) is not null);

        login!.Command!.Execute(null);
        // A successful sign-in switches LoginFormTabs to ManageAccountForm.
        await WaitFor(() => forms.SelectedItem == accountForm);
        Assert.True(agent.IsSignedIn);
        Assert.Equal("Jane Doe", window.FindControl<TextBlock>("UsernameHeadline")!.Text);
        Assert.Equal("jane@example.test", window.FindControl<TextBlock>("UserEmailText")!.Text);
        // No tab header of LoginFormTabs may be visible; the tab control only swaps pages.
        Assert.DoesNotContain(forms.GetVisualDescendants().OfType<TabItem>(), t => t.IsEffectivelyVisible);
        var myAccount = accountForm.Children.OfType<Eltador.AvaloniaTheme.HyperlinkButton>().First();
        // The hyperlink's caption is read through the Inlines of its inner TextBlock.
        await WaitFor(() => myAccount.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Inlines?.Text == Localization.Authentication.LoggedIn_MyAccount_Hyperlink_Text));

        // The last Button in the account form is clicked, and its confirmation is accepted with
        // the logout button's text.
        Click(accountForm.Children.OfType<Button>().Last());
        await ConfirmAsync(window, Localization.Authentication.Logout_Button);
        await WaitFor(() => forms.SelectedItem == loginForm);
        Assert.False(agent.IsSignedIn);
    }

    /// <summary>The user's local application data folder, where the accounts code looks for the agent, moved to <paramref name="folder"/>.</summary>
    private sealed class AgentFiles(string folder) : IFileSystemProvider
    {
        /// <summary>
        /// Paths the accounts code asks for are made relative to the current user's
        /// LocalApplicationData.
        /// </summary>
        private static readonly string LocalData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public bool Exists(string path) => File.Exists(Map(path));

        public string ReadAllText(string path) => File.ReadAllText(Map(path));

        public void WriteAllText(string path, string contents) => File.WriteAllText(Map(path), contents);

        private string Map(string path) => Path.Join(folder, Path.GetRelativePath(LocalData, path));
    }

    /// <summary>
    /// Finds the dialog owned by owner and clicks the button whose Content equals the given text.
    /// It then waits until the dialog hides, so the caller continues only after the choice has been
    /// applied.
    /// </summary>
    private static async Task ConfirmAsync(Window owner, string button)
    {
        var confirm = await WaitForWindow<Window>(w => w.Owner == owner);
        Button? ok = null;
        await WaitFor(() => (ok = confirm.GetVisualDescendants().OfType<Button>().FirstOrDefault(b => Equals(b.Content, button))) is not null);
        Click(ok!);
        await WaitFor(() => !confirm.IsVisible);
    }

    /// <summary>
    /// Polls the window's logical tree for the first T that passes match, or any T when match is
    /// null. The assignment inside the predicate keeps the control found.
    /// </summary>
    private static async Task<T> WaitForDescendant<T>(Window window, Func<T, bool>? match = null) where T : Control
    {
        T? control = null;
        await WaitFor(() => (control = window.GetLogicalDescendants().OfType<T>().FirstOrDefault(c => match?.Invoke(c) ?? true)) is not null);
        return control!;
    }

    /// <summary>
    /// Encodes a 64 by 32 solid SteelBlue bitmap as JPEG at quality 90. The size matches the Width
    /// and Height given for both panoramas.
    /// </summary>
    private static byte[] Jpeg()
    {
        using var bitmap = new SKBitmap(64, 32);
        bitmap.Erase(SKColors.SteelBlue);
        using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
        return data.ToArray();
    }
}
