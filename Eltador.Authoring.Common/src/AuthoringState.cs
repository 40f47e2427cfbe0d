/*
 * Three authoring states; an unset value defaults to New, the first member.
 */
namespace Eltador.Authoring.Common
{
    public enum AuthoringState
    {
        New,
        Pending,
        Ready
    }
}
