/*
 * The quality levels the RenderQuality setting picks from; High is its default.
 */
namespace Eltador.BasicTypes;

public enum RenderQuality
{
    Draft,
    Medium,
    High,
    Ultra,
    GPU,
    CPU,
}
