using Eltador.WebServices.Options;

namespace Eltador.Localization.Dto.Terms;

/// <summary>
/// A translatable field, for example "category.name"; Unique says whether two items may share a text.
/// </summary>
public class TermResponse : IGuid
{
    public Guid Guid { get; set; }

    public Guid GroupGuid { get; set; }

    public string Name { get; set; }

    public bool Unique { get; set; }
}
