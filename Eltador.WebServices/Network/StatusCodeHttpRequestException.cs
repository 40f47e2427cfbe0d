using System.Net;

namespace Eltador.Network;

/// <summary>
/// An HttpRequestException that carries the status the caller should see, for example 503 when
/// the service could not be reached at all.
/// </summary>
public class StatusCodeHttpRequestException : HttpRequestException
{
    public StatusCodeHttpRequestException(HttpRequestException innerException, HttpStatusCode statusCode)
        : base(innerException.Message, innerException, statusCode)
    {
    }
}
