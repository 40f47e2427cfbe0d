/*
 * Carries localization data in one object: the languages, the terms, and their translations held
 * together in a single localized collection.
 */
using Eltador.Localization.Dto;
using Eltador.Localization.Dto.Terms;
using System.Collections.Generic;
using System.Globalization;

namespace Eltador.Authoring.Common.Dtos.Localizations
{
    public class LocalizationResponse
    {
        public ICollection<CultureInfo> Languages { get; set; }
        public ICollection<TermResponse> Terms { get; set; }
        public LocalizedCollection Translations { get; set; }
    }
}
