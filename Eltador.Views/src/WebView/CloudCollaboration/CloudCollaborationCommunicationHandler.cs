/*
 * Connects an embedded cloud collaboration web page to the host. CreateWebView builds the web view
 * and loads the environment's endpoint with an identification header. It routes the page's JSON
 * messages into HandleMessageAsync, which answers token requests, starts login or reload, and
 * turns state, link and exit messages into events. Account state changes are compared with the
 * last seen state, either to push a new access token or to raise Exit. Both incoming paths move
 * onto the dispatcher thread first. ReloadPageAsync uses the stored web view, so CreateWebView
 * must run before it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Chaos.WebServices.Endpoints;
using Chaos.Accounts.Services;
using Eltador.Cad;
using Eltador.License.Services;
using Eltador.Localization;
using Eltador.Versioning;
using Eltador.Versioning.Adapter;

namespace Eltador.Views.WebView.CloudCollaboration
{
    public class CloudCollaborationCommunicationHandler : ICloudCollaborationCommunicationHandler, IDisposable, IWeakSubscriptionLifetime
    {

        public event EventHandler Terminated;

        public event EventHandler UploadToCollaboration;

        public event EventHandler<CloudCollaborationStateChangedEventArgs> StateChanged;

        public event EventHandler<OpenExternalLinkEventArgs> OpenExternalLink;

        public event EventHandler Exit;

        private readonly IChaosAccountManager _accountManager;

        private readonly IWebViewFactory _webViewFactory;
        private readonly IDispatcher _dispatcher;

        private readonly ILogger _logger;

        /// <summary>
        /// Built once in the constructor and sent with every navigation to the endpoint.
        /// </summary>
        private readonly ImmutableDictionary<string, string> _identificationHeaders;

        private IWebView _webView;

        /// <summary>
        /// Last account state seen. HandleAccountStateChange compares it with each new state to
        /// decide between sending a token and exiting.
        /// </summary>
        private AccountState? _authStatus;

        /// <summary>
        /// One endpoint address per environment. The constructor picks the one that applies through
        /// IEnvironments.CreateEndpoint.
        /// </summary>
        private static EnvironmentDependant<string> Endpoint { get; } = new EnvironmentDependant<string>
        {
            Staging    = "https://staging.cloud.chaos.com/unified-login",
            Production = "https://cloud.chaos.com/unified-login"
        };

        private readonly IEndpoint _endpoint;

        public CloudCollaborationCommunicationHandler(
            IChaosAccountManager accountManager,
            IChaosSessionManager chaosSessionManager,
            IWebViewFactory webViewFactory,
            IVersionReader versionReader,
            ICadEnvironment cadEnvironment,
            IDispatcher dispatcher,
            ILogger logger,
            IEnvironments environments)
        {
            _accountManager = accountManager;
            _webViewFactory = webViewFactory;
            _dispatcher     = dispatcher;
            _logger         = logger;

            _endpoint = environments.CreateEndpoint(Endpoint);

            // Construction fails when no Eltador license session exists, because the header below
            // needs the license type.
            if (!chaosSessionManager.TryGetLicenseSession(ProductId.Eltador, out var licenseSession))
                throw new InvalidOperationException("Failed to get Eltador license session.");

            var headers = new Dictionary<string, string>();

            // The header value is a single JSON object describing the host, the CAD environment
            // and the license. License falls back to 0 when the session has no license.
            headers["X-Maui-Agent"] = JsonSerializer.Serialize(
                new
                {
                    Agent = OperatingSystem.IsMacOS() ? "eltadormac" : "eltadorwindows",
                    Version = versionReader.ProductVersion.ToString(3),
                    Build = versionReader.ProductVersion.Build.ToString(),
                    HostBrand = cadEnvironment.HostBrandName,
                    CadVersion = cadEnvironment.CadVersionInformation.ToInformationalString(),
                    License = (int?)licenseSession.License?.Type ?? 0,
                    Container = "enhancement"
                }
            );

            _identificationHeaders = headers.ToImmutableDictionary();

            _authStatus = _accountManager.State;
            // The subscription goes through WeakEventHandler.Build with a callback that removes
            // the handler from the account manager.
            _accountManager.StateChanged += WeakEventHandler.Build<AccountStateChangedEventArgs>(AccountManager_OnStateChanged, this, h => _accountManager.StateChanged -= h);
        }

        public IWebView CreateWebView(string errorHtml)
        {
            // On macOS, messages use a named handler and a format template. The doubled braces are
            // literal braces in the format string, and {0} receives the message. Other systems
            // pass null for both.
            var webViewOptions = new WebViewOptions
            {
                ErrorHtml                   = errorHtml,
                WebMessageHandlerName       = OperatingSystem.IsMacOS() ? "maui" : null,
                WebMessageSendJsFormat      = OperatingSystem.IsMacOS() ? "window.maui.dispatchEvent(new MessageEvent('message', {{ data: '{0}' }}));" : null,
            };

            // Each call replaces the stored web view. Later reloads, exit requests and token
            // pushes all target the newest one.
            _webView = _webViewFactory.CreateWebView(webViewOptions);
            _webView.WebMessageReceived += WeakEventHandler.Build<WebMessageReceivedEventArgs>(
                                        WebView_OnWebMessageReceived,
                                        this,
                                        h => _webView.WebMessageReceived -= h);

            WebView_NavigateToMainUrlWithHeadersAsync();

            return _webView;
        }

        public async Task ReloadPageAsync()
        {
            await WebView_NavigateToMainUrlWithHeadersAsync();
        }

        public async Task RequestExitAsync()
        {
            if (_webView == null)
                return;

            // A page that is loaded is asked to exit, and its reply of type "exit" raises Exit
            // through HandleMessageAsync. On about:blank, Exit is raised directly.
            if (_webView.Url != "about:blank")
                await WebView_SendExitRequestedAsync(_webView);
            else
                Exit?.Invoke(this, EventArgs.Empty);
        }

        private void WebView_OnWebMessageReceived(object sender, WebMessageReceivedEventArgs e)
        {
            // Messages may arrive off the UI thread. They are marshalled through the dispatcher so
            // that events and web view calls happen on its thread.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(() => HandleMessageLoggedAsync((IWebView)sender, e.Data));
            }
            else
            {
                _ = HandleMessageLoggedAsync((IWebView)sender, e.Data);
            }
        }

        /// <summary>
        /// Any exception from parsing or handling a message ends here and is written to the debug
        /// log. One bad message therefore never reaches the web view's event source.
        /// </summary>
        private async Task HandleMessageLoggedAsync(IWebView webView, string message)
        {
            try
            {
                await HandleMessageAsync(webView, message);
            }
            catch (Exception ex)
            {
                _logger.LogDebug("WebView: Failed to process message: " + ex);
            }
        }

        private async Task HandleMessageAsync(IWebView webView, string message)
        {
            // A message may arrive as a JSON string that itself holds JSON text. In that case it
            // is parsed a second time to reach the object with "type" and "data".
            var json = JsonNode.Parse(message);

            if (json.GetValueKind() == JsonValueKind.String)
                json = JsonNode.Parse(json.ToString());

            // A message without "type", or whose "data" is not an object, throws here. The
            // exception is logged by HandleMessageLoggedAsync.
            var type = json["type"].ToString();
            var data = json["data"].AsObject();

            switch (type)
            {
                case "VFBAction":
                {
                    var action = data["action"]?.ToString();

                    _logger.LogDebug("WebView: Process action " + (action ?? "(null)"));

                    // Unrecognised actions are ignored.
                    switch (action)
                    {
                        case "getAccessToken":
                            await WebView_SendAccessTokenAsync(webView);

                            break;

                        case "signIn":
                            // When the user is already signed in, the token is sent at once.
                            // Otherwise LoginAsync runs, and the token reaches the page later,
                            // through HandleAccountStateChange, once the state becomes
                            // Authenticated.
                            if (_accountManager.State == AccountState.Authenticated)
                            {
                                await WebView_SendAccessTokenAsync(webView);
                            }
                            else
                            {
                                await _accountManager.LoginAsync();
                            }

                            break;

                        case "reloadPage":
                            await WebView_NavigateToMainUrlWithHeadersAsync();

                            break;

                        case "uploadToCollaboration":
                            UploadToCollaboration?.Invoke(this, EventArgs.Empty);

                            break;
                    }

                    break;
                }

                case "stateChanged":
                {
                    var newState = data["state"]?.ToString();

                    _logger.LogDebug("WebView: Process state change to " + (newState ?? "(null)"));

                    var inputId = data["inputId"]?.ToString();

                    // An unknown state string throws. HandleMessageLoggedAsync logs it, and
                    // StateChanged is not raised.
                    var state = newState switch
                    {
                        "ready"            => CloudCollaborationState.Ready,
                        "uploadInProgress" => CloudCollaborationState.UploadInProgress,
                        "uploadComplete"   => CloudCollaborationState.UploadComplete,
                        "uploadCancelled"  => CloudCollaborationState.UploadCanceled,
                        "uploadFailed"     => CloudCollaborationState.UploadFailed,
                        _                  => throw new ArgumentOutOfRangeException(),
                    };

                    if (state == CloudCollaborationState.UploadFailed)
                    {
                        // The reason is only logged; it is not part of the event arguments.
                        var reason = data["reason"]?.ToString();
                        _logger.LogDebug($"Upload failed. Reason: '{reason ?? "(null)"}'");
                    }

                    StateChanged?.Invoke(this, new CloudCollaborationStateChangedEventArgs(state, inputId));

                    break;
                }

                case "openURL":
                {
                    var url = data["url"]?.ToString() ?? "(null)";

                    _logger.LogDebug("WebView: Process url change to " + url);

                    OpenExternalLink?.Invoke(this, new OpenExternalLinkEventArgs(new Uri(url)));

                    break;
                }

                case "exit":
                {
                    _logger.LogDebug("WebView: Exit requested");

                    Exit?.Invoke(this, EventArgs.Empty);

                    break;
                }
            }
        }

        /// <summary>
        /// Replies in the same envelope the page uses: type "VFBAction" with the action inside
        /// "data".
        /// </summary>
        private async Task WebView_SendAccessTokenAsync(IWebView webView)
        {
            var jsonNode = new JsonObject
            {
                ["type"] = "VFBAction",
                ["data"] = new JsonObject
                {
                    ["action"] = "setAccessToken",
                    ["accessToken"] = _accountManager.AccessToken
                }
            };

            var jsonString = JsonSerializer.Serialize(jsonNode);

            await webView.SendMessageAsync(jsonString);
        }

        private async Task WebView_SendExitRequestedAsync(IWebView webView)
        {
            var jsonNode = new JsonObject
            {
                ["type"] = "VFBAction",
                ["data"] = new JsonObject
                {
                    ["action"] = "exitRequested"
                }
            };

            var jsonString = JsonSerializer.Serialize(jsonNode);

            await webView.SendMessageAsync(jsonString);
        }

        /// <summary>
        /// Shared by CreateWebView, ReloadPageAsync and the page's "reloadPage" action. It needs
        /// _webView to be set.
        /// </summary>
        private async Task WebView_NavigateToMainUrlWithHeadersAsync()
        {
            await _webView.NavigateAsync(_endpoint.Uri, _identificationHeaders);
        }

        private void AccountManager_OnStateChanged(object sender, AccountStateChangedEventArgs e)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(() => HandleAccountStateChange(e.State));
            }
            else
            {
                HandleAccountStateChange(e.State);
            }
        }

        /// <summary>
        /// Before any web view exists, the method returns without updating _authStatus, so that
        /// field keeps the constructor's value until then.
        /// </summary>
        private void HandleAccountStateChange(AccountState newState)
        {
            if (_webView == null)
                return;

            // The switch is on the previous state. Any move into Authenticated sends the token,
            // even Authenticated to Authenticated. A move from Authenticated to any other state
            // raises Exit. All other transitions only record the new state.
            switch (_authStatus)
            {
                case var _ when newState == AccountState.Authenticated:
                    WebView_SendAccessTokenAsync(_webView);

                    break;
                case AccountState.Authenticated:
                    Exit?.Invoke(this, EventArgs.Empty);

                    break;
            }

            _authStatus = newState;
        }

        /// <summary>
        /// Disposal only raises Terminated.
        /// </summary>
        public void Dispose()
        {
            Terminated?.Invoke(this, EventArgs.Empty);
        }
    }
}
