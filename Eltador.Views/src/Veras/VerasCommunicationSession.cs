/*
 * Bridges the app and a web page hosted in an IWebView. Outgoing calls wrap a payload in a
 * VerasMessage with an action name, serialize it to JSON and pass it to the page's
 * dispatchWebViewEvent function. Incoming web messages are parsed back into VerasMessage and
 * raised as .NET events according to their action. Outgoing web view calls are marshalled onto the
 * dispatcher thread. The constructor subscribes to the web view's events and Dispose removes the
 * handlers; until then, the web view keeps the session reachable through them.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Eltador.ViewModels;
using Eltador.Views.WebView;

namespace Eltador.Views.Veras;

public class VerasCommunicationSession : IVerasCommunicationSession, IDisposable
{
    private readonly IWebView _webView;
    private readonly IProjectSettings _projectSettings;
    private readonly IDispatcher _dispatcher;
    private readonly ShellExecutor _shellExecutor;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    public VerasCommunicationSession(
        IWebView webView,
        IProjectSettings projectSettings,
        IDispatcher dispatcher,
        ShellExecutor shellExecutor)
    {
        _webView = webView;
        _projectSettings = projectSettings;
        _dispatcher = dispatcher;
        _shellExecutor = shellExecutor;

        // WhenWritingNull leaves out unset members, such as the payload of BaseImageCancelled,
        // instead of writing "payload": null. The same options are used when reading.
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        _webView.OpenExternalLink += OnOpenExternalLink;
        _webView.WebMessageReceived += OnMessageReceived;
    }

    public void Dispose()
    {
        _webView.OpenExternalLink -= OnOpenExternalLink;
        _webView.WebMessageReceived -= OnMessageReceived;
    }

    public Task StartVerasAsync()
    {
        // When called off the dispatcher thread, the method re-invokes itself through the
        // dispatcher so that navigation runs on that thread.
        if (!_dispatcher.CheckAccess())
        {
            return _dispatcher.InvokeAsync(StartVerasAsync);
        }

        // The Uri constructor throws UriFormatException if the configured endpoint is not a valid
        // absolute URI.
        var url = new Uri(_projectSettings.VerasEndpoint);
        return _webView.NavigateAsync(url);
    }

    public Task SendMessageAsync(VerasMessage message)
    {
        if (!_dispatcher.CheckAccess())
        {
            // The closure captures the message, so the same instance is sent once the call is back
            // on the dispatcher thread.
            return _dispatcher.InvokeAsync(() => SendMessageAsync(message));
        }

        string formattedMessage = FormatMessage(message);
        // The JSON is inserted directly as a JavaScript object literal argument, for example
        // dispatchWebViewEvent({"action":"BaseImageCancelled"}).
        return _webView.ExecuteScriptAsync($"dispatchWebViewEvent({formattedMessage})");
    }

    public Task RegisterAppAsync(VerasRegisterAppRequest registerAppRequest)
    {
        var message = new VerasMessage
        {
            Action = "RegisterAppRequest",
            Payload = registerAppRequest,
        };

        return SendMessageAsync(message);
    }

    public Task UpdateAuthenticationAsync(VerasAuthenticationRequest authenticationRequest)
    {
        var message = new VerasMessage
        {
            Action = "ChaosLoginTransmitted",
            Payload = authenticationRequest,
        };

        return SendMessageAsync(message);
    }

    public Task UpdateImageAsync(VerasUpdateImageRequest updateImageRequest)
    {
        var message = new VerasMessage
        {
            Action = "BaseImageChanged",
            Payload = updateImageRequest,
        };

        return SendMessageAsync(message);
    }

    public Task CancelImageAsync()
    {
        var message = new VerasMessage
        {
            Action = "BaseImageCancelled",
        };

        return SendMessageAsync(message);
    }

    public Task NotifyErrorAsync(string errorMessage)
    {
        var message = new VerasMessage
        {
            Action = "DomainError",
            Payload = errorMessage,
        };

        return SendMessageAsync(message);
    }

    /// <summary>
    /// Links that the page asks to open externally are handed to the shell by their absolute URI.
    /// </summary>
    private void OnOpenExternalLink(object sender, OpenExternalLinkEventArgs e)
    {
        _shellExecutor.Execute(e.Link.AbsoluteUri);
    }

    public event EventHandler? RegisterAppRequested;
    public event EventHandler? AuthenticationRequested;
    public event EventHandler<VerasImageRequestEventArgs>? ImageRequested;
    public event EventHandler<VerasImageRequestEventArgs>? ImageWithLayersRequested;

    private void OnMessageReceived(object sender, WebMessageReceivedEventArgs eventArgs)
    {
        // The JSON payload arrives either as raw text or as an already parsed JsonElement. Any
        // other type yields null, and a null message matches no case.
        var message = ParseMessage<VerasMessage>(eventArgs.Data);

        // Incoming action names are camelCase and differ from the outgoing ones. Matching is
        // case-sensitive, and unknown actions are silently ignored.
        switch (message?.Action)
        {
            case "registerAppRequest":
                RaiseRegisterAppRequested();
                break;

            case "getChaosLogin":
                RaiseAuthenticationRequested();
                break;

            case "getImage":
                OnImageRequested(message);
                break;

            case "getImageWithLayers":
                OnImageWithLayersRequested(message);
                break;
        }
    }

    /// <summary>
    /// Dispatches on the runtime type. The calls inside resolve to the string and JsonElement
    /// overloads below, not back to this one. Anything else, including a null payload, yields null.
    /// </summary>
    private TMessage? ParseMessage<TMessage>(object message)
        where TMessage : class
    {
        if (message is string messageAsString)
        {
            return ParseMessage<TMessage>(messageAsString);
        }
        else if (message is JsonElement messageAsJsonElement)
        {
            return ParseMessage<TMessage>(messageAsJsonElement);
        }

        return null;
    }

    private TMessage? ParseMessage<TMessage>(string message)
        where TMessage : class
    {
        return JsonSerializer.Deserialize<TMessage>(message, _jsonSerializerOptions);
    }

    private TMessage? ParseMessage<TMessage>(JsonElement element)
        where TMessage : class
    {
        return JsonSerializer.Deserialize<TMessage>(element, _jsonSerializerOptions);
    }

    private string FormatMessage<TMessage>(TMessage message)
        where TMessage : class
    {
        return JsonSerializer.Serialize(message, _jsonSerializerOptions);
    }

    private void OnImageRequested(VerasMessage message)
    {
        // Payload was deserialized as object, so it is a JsonElement here and needs a second typed
        // pass. It is null if the message had no payload.
        var imageRequest = ParseMessage<VerasImageRequest>(message.Payload);
        RaiseImageRequested(imageRequest);
    }

    private void OnImageWithLayersRequested(VerasMessage message)
    {
        var imageRequest = ParseMessage<VerasImageRequest>(message.Payload);
        RaiseImageWithLayersRequested(imageRequest);
    }

    private void RaiseRegisterAppRequested()
    {
        // Each event is raised synchronously on whatever thread delivered WebMessageReceived.
        RegisterAppRequested?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseAuthenticationRequested()
    {
        AuthenticationRequested?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseImageRequested(VerasImageRequest? request)
    {
        ImageRequested?.Invoke(this, new VerasImageRequestEventArgs(request));
    }

    private void RaiseImageWithLayersRequested(VerasImageRequest? request)
    {
        ImageWithLayersRequested?.Invoke(this, new VerasImageRequestEventArgs(request));
    }
}
