/*
 * Implemented by responses keyed by guid: languages, terms, term groups.
 */
namespace Eltador.WebServices.Options;

public interface IGuid
{
    Guid Guid { get; }
}
