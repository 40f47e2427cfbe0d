/*
 * Operating system; the enum name, like "Win", forms the first request path segment.
 */
namespace Eltador.Versioning.Dto
{
    public enum Platform
    {
        Win,
        Mac
    }
}
