/*
 * Copies the five proxy settings into fields at construction and lets the view edit those copies.
 * Save writes them back to the settings data and persists the general settings. TestAsync builds a
 * one-off client with the proxy that CreateProxy makes from the current, possibly unsaved, fields.
 * It then sets HasConnectionError from the outcome. The test address comes from the environment
 * variable when it is non-empty, else from the fixed public address.
 */
using System.Net;
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.GeneralSettings;

/// <summary>
/// The network tab: the system proxy or a manual one (address, port, user, password), and a
/// connection test through it to the web services. The values are written to the settings on
/// <see cref="Save"/>.
/// </summary>
public partial class NetworkSettingsViewModel : ObservableObject
{
    /// <summary>Names the address the connection test asks (the web services' base address).</summary>
    public const string ServicesBaseVariable = "ELTADOR_SERVICES_BASE";

    private readonly ISettingsDataProvider _settingsDataProvider;
    private bool _isUseSystemProxyEnabled;
    private string _proxyUrlString;
    private int _proxyPort;
    private string _proxyUsername;
    private string _proxyPassword;
    private bool _hasConnectionError;

    public NetworkSettingsViewModel(ISettingsDataProvider settingsDataProvider)
    {
        _settingsDataProvider = settingsDataProvider;
        var data = settingsDataProvider.CurrentSettingsData;
        _isUseSystemProxyEnabled = data.GetValue<Setting.UseSystemProxy, bool>();
        _proxyUrlString = data.GetValue<Setting.ProxyAddress, string>();
        _proxyPort = data.GetValue<Setting.ProxyPort, int>();
        _proxyUsername = data.GetValue<Setting.ProxyUsername, string>();
        _proxyPassword = data.GetValue<Setting.ProxyPassword, string>();
        // An unset or empty variable falls back to the default address; a value that is not an
        // absolute URI makes the Uri constructor throw.
        ConnectionTestUri = new Uri(Environment.GetEnvironmentVariable(ServicesBaseVariable) is { Length: > 0 } servicesBase
            ? servicesBase
            : "https://eltador3d.com/");
    }

    public Uri ConnectionTestUri { get; set; }

    /// <summary>Cancelled when the settings window closes; it ends any running connection test.</summary>
    public CancellationTokenSource WindowClosedTokenSource { get; private set; } = new();

    public bool IsUseSystemProxyEnabled
    {
        get => _isUseSystemProxyEnabled;
        set => SetProperty(ref _isUseSystemProxyEnabled, value);
    }

    public string ProxyUrlString
    {
        get => _proxyUrlString;
        set => SetProperty(ref _proxyUrlString, value);
    }

    public int ProxyPort
    {
        get => _proxyPort;
        set => SetProperty(ref _proxyPort, value);
    }

    public string ProxyUsername
    {
        get => _proxyUsername;
        set => SetProperty(ref _proxyUsername, value);
    }

    public string ProxyPassword
    {
        get => _proxyPassword;
        set => SetProperty(ref _proxyPassword, value);
    }

    public bool HasConnectionError
    {
        get => _hasConnectionError;
        private set => SetProperty(ref _hasConnectionError, value);
    }

    public void SetToken(CancellationTokenSource windowClosedTokenSource) => WindowClosedTokenSource = windowClosedTokenSource;

    /// <summary>Asks the web services through the chosen proxy; any failure but a cancellation counts as a connection error.</summary>
    public async Task TestAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Handler and client are made for each test, so the proxy always reflects the current
            // field values.
            using var handler = new HttpClientHandler { Proxy = CreateProxy(), UseProxy = true };
            // A test that gets no response within 15 seconds ends in a timeout exception; the
            // caller's token is not cancelled then, so it counts as a connection error.
            using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };
            // Completes once the headers arrive; any HTTP status, even an error one, counts as
            // success, because only exceptions set the error flag.
            using var response = await client.GetAsync(ConnectionTestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            HasConnectionError = false;
        }
        catch (Exception) when (!cancellationToken.IsCancellationRequested)
        {
            // Reached for network, proxy and timeout failures; when the caller's token is
            // cancelled, the exception propagates and the flag keeps its last value.
            HasConnectionError = true;
        }
    }

    public void Save()
    {
        var data = _settingsDataProvider.CurrentSettingsData;
        data.SetValue<Setting.UseSystemProxy, bool>(IsUseSystemProxyEnabled);
        data.SetValue<Setting.ProxyAddress, string>(ProxyUrlString);
        data.SetValue<Setting.ProxyPort, int>(ProxyPort);
        data.SetValue<Setting.ProxyUsername, string>(ProxyUsername);
        data.SetValue<Setting.ProxyPassword, string>(ProxyPassword);
        // The values set on the data above are persisted only by this call.
        _settingsDataProvider.SaveGeneralSettings();
    }

    private IWebProxy CreateProxy()
    {
        if (IsUseSystemProxyEnabled)
        {
            // The system proxy ignores the manual address, port and credentials.
            return HttpClient.DefaultProxy;
        }
        var proxy = new WebProxy(ProxyUrlString, ProxyPort);
        // Credentials are attached only when a user name is given; a password alone is ignored.
        if (!string.IsNullOrEmpty(ProxyUsername))
        {
            proxy.Credentials = new NetworkCredential(ProxyUsername, ProxyPassword);
        }
        return proxy;
    }
}
