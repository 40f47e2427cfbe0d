namespace Eltador.WebServices.Errors;

/// <summary>
/// A call the service answered with an error.
/// </summary>
public class ApiClientException : Exception
{
    public ApiClientException(ApiError error, Exception? innerException)
        : base(error.Message ?? error.Kind.ToString(), innerException)
    {
        Error = error;
    }

    public ApiError Error { get; }
}
