/*
 * Three publication states; an unset value defaults to Pending, the first member.
 */
namespace Eltador.Authoring.Common
{
    public enum PublicationState
    {
        Pending,
        Deprecated,
        Published
    }
}
