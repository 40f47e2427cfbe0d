using System.Globalization;
using Eltador.WebServices.Options;

namespace Eltador.Localization.Dto.Languages;

/// <summary>
/// A language the catalogue is translated into, found by guid or by culture.
/// </summary>
public class LanguageResponse : IGuid
{
    public Guid Guid { get; set; }

    public CultureInfo Culture { get; set; }

    public string Name { get; set; }
}
