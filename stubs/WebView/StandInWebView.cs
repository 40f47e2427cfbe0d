// Stand-in for a browser control (outside: WebView2 on Windows, WebKit on macOS). It loads the page's
// text (a file, or over HTTP with the request's headers; the options' error page when that fails),
// records the navigations, scripts and file inputs, and passes messages both ways: the host's
// messages go to the page side (PageMessageReceived), the page's (PostMessageFromPage) raise
// WebMessageReceived. The control shows the page's title and address.
using System.Collections.Immutable;
using System.Net;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace Eltador.Views.WebView.StandIn;

public sealed partial class StandInWebView : Border, IWebView
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };
    private readonly WebViewOptions _options;
    private readonly TextBlock _title = new() { FontWeight = FontWeight.Bold };
    private readonly TextBlock _address = new();

    public StandInWebView(WebViewOptions options)
    {
        _options = options;
        Child = new StackPanel { Margin = new Thickness(12), Spacing = 4, Children = { _title, _address } };
    }

    public event EventHandler<WebMessageReceivedEventArgs>? WebMessageReceived;

    public event EventHandler<OpenExternalLinkEventArgs>? OpenExternalLink;

    /// <summary>The page side: a message the host sent to the page.</summary>
    public event EventHandler<WebMessageReceivedEventArgs>? PageMessageReceived;

    public string? Url { get; private set; }

    public string? Title { get; private set; }

    /// <summary>The text of the page shown (the error page when loading failed).</summary>
    public string? PageContent { get; private set; }

    public List<(Uri Source, ImmutableDictionary<string, string>? Headers)> Navigations { get; } = [];

    public List<string> SentMessages { get; } = [];

    public List<string> Scripts { get; } = [];

    public Dictionary<string, string[]> FileInputs { get; } = [];

    public bool DevToolsStarted { get; private set; }

    public async Task NavigateAsync(Uri source, ImmutableDictionary<string, string>? requestHeaders = null)
    {
        Url = source.ToString();
        Navigations.Add((source, requestHeaders));
        string content;
        try
        {
            content = await LoadAsync(source, requestHeaders);
        }
        catch (Exception e) when (e is HttpRequestException or IOException or TaskCanceledException or UnauthorizedAccessException)
        {
            content = _options.ErrorHtml ?? string.Empty;
        }
        if (Dispatcher.UIThread.CheckAccess())
        {
            Show(content);
        }
        else
        {
            Dispatcher.UIThread.Post(() => Show(content));
        }
    }

    public Task SetFileInputAsync(string elementId, string[] files)
    {
        FileInputs[elementId] = files;
        return Task.CompletedTask;
    }

    public Task SendMessageAsync(string data)
    {
        SentMessages.Add(data);
        PageMessageReceived?.Invoke(this, new WebMessageReceivedEventArgs(data));
        return Task.CompletedTask;
    }

    public Task ExecuteScriptAsync(string script)
    {
        Scripts.Add(script);
        return Task.CompletedTask;
    }

    public void StartDevTools() => DevToolsStarted = true;

    /// <summary>The page posts a message to the host.</summary>
    public void PostMessageFromPage(string data) => WebMessageReceived?.Invoke(this, new WebMessageReceivedEventArgs(data));

    /// <summary>The page asks to open a link in a new window.</summary>
    public void OpenLinkFromPage(Uri link) => OpenExternalLink?.Invoke(this, new OpenExternalLinkEventArgs(link));

    private static async Task<string> LoadAsync(Uri source, ImmutableDictionary<string, string>? requestHeaders)
    {
        if (source.IsFile)
        {
            return await File.ReadAllTextAsync(source.LocalPath);
        }
        if (source.Scheme is not ("http" or "https"))
        {
            return string.Empty;
        }
        using var request = new HttpRequestMessage(HttpMethod.Get, source);
        foreach (var (name, value) in requestHeaders ?? ImmutableDictionary<string, string>.Empty)
        {
            request.Headers.TryAddWithoutValidation(name, value);
        }
        using var response = await Http.SendAsync(request);
        return await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
    }

    private void Show(string content)
    {
        PageContent = content;
        Title = TitlePattern().Match(content) is { Success: true } match ? WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : Url;
        _title.Text = Title;
        _address.Text = Url;
    }

    [GeneratedRegex("<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex TitlePattern();
}
