using Eltador.Settings.Styling;

namespace Eltador.EltadorSettings;

/// <summary>
/// The settings, one nested record each, holding the setting's value; the constructor's default is
/// the setting's default.
/// </summary>
public static partial class Setting
{
    public record Theme(ThemeOption Value);

    // General settings: rendering
    public record Rtx(bool Value = false);
    public record Dlss(bool Value = false);
    public record RayTracedSunShadows(bool Value = false);
    public record RayTracedLights(bool Value = false);
    public record NvidiaShadowDenoiser(bool Value = false);
    public record SwrtRayTracedSunShadowsWalkthrough(bool Value = false);
    public record AutoResolution(bool Value = true);
    public record AutoUpsampling(bool Value = true);
    public record Grass(bool Value = true);
    public record RestMode(bool Value = true);

    // General settings: network
    public record UseSystemProxy(bool Value = true);
    public record ProxyAddress(string Value = "");
    public record ProxyPort(int Value = 0);
    public record ProxyUsername(string Value = "");
    public record ProxyPassword(string Value = "");

    // General settings: preferences
    public record Language(string Value = "");
    public record ShowFirstSteps(bool Value = true);
    public record ShowPreviewNotification(bool Value = true);

    // General settings: Revit, developer
    public record MaterialSelection(BasicTypes.MaterialSelection Value = BasicTypes.MaterialSelection.Appearance);
    public record DisplayRevitFilters(bool Value = true);
    public record ReplaceArchVision(bool Value = true);
    public record WebserviceEndpoint(string Value = "");
    public record RendererBinariesPath(string Value = "");
    public record PrioritizePreCfgDuringStartup(bool Value = false);

    // Uploads
    public record PromptToMigrateUploads(bool Value = true);
    public record ShowLoginRequiredForUpload(bool Value = true);
}
