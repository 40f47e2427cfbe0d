/*
 * A localization response that also carries a collection of API errors from the patch.
 */
using Eltador.WebServices.Errors;
using System.Collections.Generic;

namespace Eltador.Authoring.Common.Dtos.Localizations
{
    public class PatchLocalizationResponse : LocalizationResponse
    {
        public ICollection<ApiError> Errors { get; set; }
    }
}
