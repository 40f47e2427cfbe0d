/*
 * Runs the cloud-collaboration and Veras views against StandInWebView. The test posts page
 * messages to it and reads back the messages, scripts and navigations it records. The first test
 * builds a container with a fake endpoint pointing at a local HTML file, an authenticated account
 * and a licence service with a commercial licence. It then follows JSON messages from the page to
 * the handler's events and replies, and repeats this through the export dialog. The second test
 * waits for the Veras window's licence overlay to clear and checks which page actions reach the
 * window's session and how a reply goes back as a script call. WaitFor is used to wait for page
 * loads and effects.
 */
using Autofac;
using Avalonia.Headless.XUnit;
using Chaos.Accounts.Services;
using Chaos.WebServices.Endpoints;
using Eltador.AvaloniaTheme;
using Eltador.Views.CloudCollaboration;
using Eltador.Views.Veras;
using Eltador.Views.WebView;
using Eltador.Views.WebView.CloudCollaboration;
using Eltador.Views.WebView.StandIn;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The pages of the views in the Linux web view stand-in, with their handlers.</summary>
public class WebViewTests
{
    [AvaloniaFact]
    public async Task TheCloudCollaborationPageGetsTheAccessTokenRaisesTheUploadAndReportsItsStates()
    {
        // A uniquely named temp HTML file is the page the endpoint points at; its title tells the
        // test when navigation has finished.
        var page = Path.Combine(Path.GetTempPath(), $"cloud-login-{Guid.NewGuid():N}.html");
        await File.WriteAllTextAsync(page, "<html><head><title>Cloud login</title></head></html>");
        var endpoint = FakeCad.Create<IEndpoint>(new() { ["Uri"] = new Uri(page) });
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(FakeCad.Create<IEnvironments>(new() { ["CreateEndpoint"] = endpoint }));
            // ExternallyOwned stops the container from disposing the fake account manager when the
            // views are disposed.
            b.RegisterInstance(FakeCad.Create<IChaosAccountManager>(new() { ["State"] = AccountState.Authenticated, ["AccessToken"] = "token-1" })).ExternallyOwned();
            b.RegisterType<LicensedSessions>().As<Eltador.License.Services.IChaosSessionManager>();
        });
        var handler = views.Container.Resolve<ICloudCollaborationCommunicationHandler>();
        var uploads = 0;
        handler.UploadToCollaboration += (_, _) => uploads++;
        var states = new List<CloudCollaborationStateChangedEventArgs>();
        handler.StateChanged += (_, e) => states.Add(e);
        // The argument is offline HTML, yet the test waits for the endpoint page's title, so the
        // view is expected to end up on the endpoint page.
        var webView = (StandInWebView)handler.CreateWebView("<title>Offline</title>");
        var toPage = new List<string>();
        webView.PageMessageReceived += (_, e) => toPage.Add(e.Data);
        await WaitFor(() => webView.Title == "Cloud login");
        // The first navigation must carry an X-Maui-Agent header whose JSON holds a host brand and
        // a licence field.
        Assert.Contains("\"HostBrand\":\"SketchUp\"", webView.Navigations[0].Headers!["X-Maui-Agent"]);
        Assert.Contains("\"License\":2", webView.Navigations[0].Headers!["X-Maui-Agent"]);

        // Both actions arrive wrapped as VFBAction messages. getAccessToken must be answered with
        // exactly one message to the page carrying the token, and uploadToCollaboration must raise
        // UploadToCollaboration once.
        webView.PostMessageFromPage("""{"type":"VFBAction","data":{"action":"getAccessToken"}}""");
        webView.PostMessageFromPage("""{"type":"VFBAction","data":{"action":"uploadToCollaboration"}}""");
        await WaitFor(() => uploads == 1);
        Assert.Contains("\"accessToken\":\"token-1\"", Assert.Single(toPage));

        // stateChanged messages become StateChanged events in order, with the state string mapped
        // to CloudCollaborationState and inputId passed through as InputId. The asserts follow
        // without waiting, so these events are raised during PostMessageFromPage.
        webView.PostMessageFromPage("""{"type":"stateChanged","data":{"state":"ready","inputId":"drop"}}""");
        webView.PostMessageFromPage("""{"type":"stateChanged","data":{"state":"uploadComplete"}}""");
        Assert.Equal([CloudCollaborationState.Ready, CloudCollaborationState.UploadComplete], states.Select(e => e.State));
        Assert.Equal("drop", states[0].InputId);

        // The export dialog shows the page; closing it asks the page, whose exit closes it.
        var dialog = views.Container.Resolve<CloudCollaborationExportDialog>();
        dialog.Show();
        // The dialog's content is its own web view, separate from the one created by CreateWebView
        // above.
        var dialogView = (StandInWebView)dialog.Content!;
        await WaitFor(() => dialogView.Title == "Cloud login");
        var finished = new List<CloudCollaborationExportCompleteEventArgs>();
        dialog.UploadFinished += (_, e) => finished.Add(e);
        // An uploadFailed state raises UploadFinished once, with IsUploadFailed set.
        dialogView.PostMessageFromPage("""{"type":"stateChanged","data":{"state":"uploadFailed"}}""");
        Assert.True(Assert.Single(finished).IsUploadFailed);
        dialog.Close();
        // Exactly one message has been sent to this view at this point.
        Assert.Contains("exitRequested", Assert.Single(dialogView.SentMessages));
        dialogView.PostMessageFromPage("""{"type":"exit","data":{}}""");
        await WaitFor(() => !dialog.IsVisible);
        File.Delete(page);
    }

    [AvaloniaFact]
    public async Task VerasPageMessagesReachTheSessionBehindTheLicenceOverlayAndRepliesGoBackAsScript()
    {
        await using var views = await StartAsync();
        // WebViewCreated captures the view the Veras window creates, because the window's Content
        // is not that view.
        StandInWebView? webView = null;
        ((StandInWebViewFactory)views.Container.Resolve<IWebViewFactory>()).WebViewCreated += (_, created) => webView = created;
        var window = views.Container.Resolve<VerasWindow>();
        window.Show();
        await WaitFor(() => !EltadorWindow.GetIsWindowContentLicensed(window));
        // Content is still null after the licence overlay clears, so the page is driven through
        // the view captured from the factory.
        Assert.Null(window.Content);

        var authenticationRequests = 0;
        var registrations = 0;
        VerasImageRequest? request = null;
        window.Session.AuthenticationRequested += (_, _) => authenticationRequests++;
        window.Session.RegisterAppRequested += (_, _) => registrations++;
        window.Session.ImageRequested += (_, e) => request = e.Request;
        // Four page messages follow: a login request, an image request with a payload, and the app
        // registration twice with different casing of the action.
        webView!.PostMessageFromPage("""{"action":"getChaosLogin"}""");
        webView.PostMessageFromPage("""{"action":"getImage","payload":{"callbackAction":"render","forceRefresh":true}}""");
        webView.PostMessageFromPage("""{"action":"registerAppRequest"}""");
        webView.PostMessageFromPage("""{"action":"RegisterAppRequest"}""");
        // RegisterAppAsync on the session produces the reply that shows up as the single script
        // checked below.
        await window.Session.RegisterAppAsync(new VerasRegisterAppRequest { AppName = "Eltador" });

        Assert.Equal(1, authenticationRequests);
        Assert.Equal(("render", true), (request!.CallbackAction, request.ForceRefresh));
        // Of the two registration spellings, only one raises RegisterAppRequested.
        Assert.Equal(1, registrations);
        // The reply runs as a dispatchWebViewEvent call carrying the action and a camel-cased
        // payload, and it is the only script run, so the page messages above produced none.
        Assert.Equal("""dispatchWebViewEvent({"action":"RegisterAppRequest","payload":{"appName":"Eltador"}})""", Assert.Single(webView.Scripts));
    }

    /// <summary>A licence service that has given the product a commercial licence.</summary>
    private sealed class LicensedSessions : Eltador.License.Services.IChaosSessionManager
    {
        /// <summary>
        /// Both events discard handlers on add and remove, so nothing subscribed to them is ever
        /// called.
        /// </summary>
        public event EventHandler<Eltador.License.Services.ProductSessionChangedEventArgs>? ProductSessionChanged { add { } remove { } }

        public event EventHandler<Eltador.License.Services.LicenseSessionChangedEventArgs>? LicenseSessionChanged { add { } remove { } }

        /// <summary>
        /// Any path that starts a product session fails the test with NotSupportedException.
        /// </summary>
        public Task<Eltador.License.Services.IProductSession> BeginSessionAsync(Eltador.License.Services.ProductId productId, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        /// <summary>
        /// For every product id it reports success with a license session whose licence is
        /// commercial.
        /// </summary>
        public bool TryGetLicenseSession(Eltador.License.Services.ProductId productId, out Eltador.License.Services.ILicenseSession? session)
        {
            session = FakeCad.Create<Eltador.License.Services.ILicenseSession>(new()
            {
                ["License"] = new Eltador.License.Services.ProductLicense { Type = Eltador.License.Services.LicenseType.Commercial, IsCommercial = true },
            });
            return true;
        }
    }
}
