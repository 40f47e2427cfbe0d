/*
 * Payload of the BaseImageChanged message: an image and optional companion maps, all carried as
 * strings, plus a callback action and a refresh flag. Null properties are omitted when the session
 * serializes it, so only the maps that are set are sent.
 */
using System.Text.Json.Serialization;

namespace Eltador.Views.Veras;

public class VerasUpdateImageRequest
{
    [JsonPropertyName("image")]
    public string? Image { get; set; }

    [JsonPropertyName("edgeMap")]
    public string? EdgeMap { get; set; }

    [JsonPropertyName("depthMap")]
    public string? DepthMap { get; set; }

    [JsonPropertyName("alphaMap")]
    public string? AlphaMap { get; set; }

    [JsonPropertyName("objectMap")]
    public string? ObjectMap { get; set; }

    [JsonPropertyName("materialMap")]
    public string? MaterialMap { get; set; }

    [JsonPropertyName("callbackAction")]
    public string? CallbackAction { get; set; }

    [JsonPropertyName("forceRefresh")]
    public bool? ForceRefresh { get; set; }
}
