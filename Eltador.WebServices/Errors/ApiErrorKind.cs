namespace Eltador.WebServices.Errors;

/// <summary>
/// What went wrong, sent by name in <see cref="ApiError.Kind"/>.
/// </summary>
public enum ApiErrorKind
{
    Unknown,
    NotFound,
    Conflict,
    Unauthorized,
    Forbidden,
    FilterNotFound
}
