namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Visual settings: camera
    public record ProjectionMode(BasicTypes.ProjectionModes Value = BasicTypes.ProjectionModes.Default);
}
