using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Eltador.WebServices.Errors;

/// <summary>
/// The body of a failed call; Context holds details that depend on the kind.
/// </summary>
public class ApiError
{
    [JsonConverter(typeof(StringEnumConverter))]
    public ApiErrorKind Kind { get; set; }

    public object? Context { get; set; }

    public string? Message { get; set; }
}
