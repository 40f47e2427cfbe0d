/*
 * Payload sent with the RegisterAppRequest action. Properties left null are omitted from the JSON,
 * because the session serializes with WhenWritingNull.
 */
using System.Text.Json.Serialization;

namespace Eltador.Views.Veras;

public class VerasRegisterAppRequest
{
    [JsonPropertyName("appName")]
    public string? AppName { get; set; }

    [JsonPropertyName("appVersion")]
    public string? AppVersion { get; set; }

    [JsonPropertyName("fingerprint")]
    public string? Fingerprint { get; set; }

    [JsonPropertyName("hostName")]
    public string? HostName { get; set; }

    [JsonPropertyName("useSystemAccess")]
    public bool? UseSystemAccess { get; set; }
}
