/*
 * Payload of incoming getImage and getImageWithLayers messages, read from its camelCase JSON
 * fields.
 */
using System.Text.Json.Serialization;

namespace Eltador.Views.Veras;

public class VerasImageRequest
{
    [JsonPropertyName("callbackAction")]
    public string? CallbackAction { get; set; }

    [JsonPropertyName("forceRefresh")]
    public bool? ForceRefresh { get; set; }
}
