/*
 * A named group of translatable terms, found by guid, holding its terms.
 */
using Eltador.Localization.Dto.Terms;
using Eltador.WebServices.Options;

namespace Eltador.Localization.Dto.Groups;

public class TermGroupResponse : IGuid
{
    public Guid Guid { get; set; }

    public string Name { get; set; }

    public ICollection<TermResponse> Terms { get; set; }
}
