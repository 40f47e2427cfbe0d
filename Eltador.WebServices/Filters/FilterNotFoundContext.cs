using Newtonsoft.Json.Linq;

namespace Eltador.WebServices.Filters.Model;

/// <summary>
/// Context of a <see cref="Errors.ApiErrorKind.FilterNotFound"/> error: the filter as it was sent
/// and the type looked for.
/// </summary>
public class FilterNotFoundContext
{
    public JToken RequestedFilter { get; set; }

    public string RequestedType { get; set; }
}
