/*
 * Adds a page index, page size and total count to the localization response for paged results.
 */
namespace Eltador.Authoring.Common.Dtos.Localizations
{
    public class PagedLocalizationResponse : LocalizationResponse
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
    }
}
