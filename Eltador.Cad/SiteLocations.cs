/*
 * Reads a document's site location from the host, one document per call.
 */
using Eltador.Cad.Documents;

namespace Eltador.Cad.SiteLocations;

public interface ICadSiteLocations
{
    Task<SiteLocation> GetSiteLocationAsync(ICadDocument document);
}
