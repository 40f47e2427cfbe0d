namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Scene export
    public record PromptToVraySceneExport(bool Value = true);

    // Visual: the sky
    public record SkyboxFile(string Value = "") : ISingleValueObject<string>;
}
