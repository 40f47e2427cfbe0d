using Eltador.BasicTypes;

namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Renderer look the building-performance colouring switches away from and back to.
    public record RenderingStyle(BasicTypes.RenderingStyle Value = BasicTypes.RenderingStyle.Normal);
    public record ArtisticMode(ArtMode Value = ArtMode.WorkMode);
}
