namespace Eltador.WebServices.Filters;

/// <summary>
/// The criteria all filters share; a criterion left null matches everything.
/// </summary>
public class FilterRequest
{
    public OneOrMany<Guid>? Guids { get; set; }
}
