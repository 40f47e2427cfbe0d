using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.Localization.Dto.Languages;

/// <summary>
/// Languages by guid or by culture name ("de-DE").
/// </summary>
public class FilterLanguageRequest : FilterRequest
{
    public OneOrMany<string>? Culture { get; set; }
}
