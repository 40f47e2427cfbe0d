/*
 * Envelope for every message in both directions: an action name plus an untyped payload.
 */
using System.Text.Json.Serialization;

namespace Eltador.Views.Veras;

public class VerasMessage
{
    [JsonPropertyName("action")]
    public string? Action { get; set; }

    [JsonPropertyName("payload")]
    public object? Payload { get; set; }
}
