using Eltador.WebServices;

namespace Eltador.Authentication;

/// <summary>
/// A client with two faces on the same routes: Authorized sends the user's token, Unauthorized
/// does not. Both share one set of options.
/// </summary>
public class ErrorHandlingAuthorizableApiClient
{
    public ErrorHandlingAuthorizableApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint,
        string basePath = "")
    {
        Authorized = new ErrorHandlingApiClient(httpProviders.Authorized, endpoint, basePath);
        Unauthorized = new ErrorHandlingApiClient(httpProviders.Unauthorized, endpoint, basePath);
    }

    public ErrorHandlingApiClient Authorized { get; }

    public ErrorHandlingApiClient Unauthorized { get; }

    public ApiClientOptions Options => Authorized.Options;

    public void UseOptions(ApiClientOptions options)
    {
        Authorized.UseOptions(options);
        Unauthorized.UseOptions(options);
    }
}
