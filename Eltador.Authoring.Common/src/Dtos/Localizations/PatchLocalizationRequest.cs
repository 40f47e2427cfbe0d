/*
 * Request body for a localization patch, holding only the translations to change.
 */
using Eltador.Localization.Dto;

namespace Eltador.Authoring.Common.Dtos.Localizations
{
    public class PatchLocalizationRequest
    {
        public LocalizedCollection Translations { get; set; }
    }
}
