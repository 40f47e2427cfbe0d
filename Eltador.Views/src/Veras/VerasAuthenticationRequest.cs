/*
 * Holds the token fields of an authentication payload, each bound by JsonPropertyName to a
 * snake_case JSON key for System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace Eltador.Views.Veras;

public class VerasAuthenticationRequest
{
    [JsonPropertyName("access_token")]
    public string AccessToken
    {
        get;
        set;
    }

    [JsonPropertyName("refresh_token")]
    public string RefreshToken
    {
        get;
        set;
    }

    [JsonPropertyName("token_type")]
    public string? TokenType
    {
        get;
        set;
    }

    /// <summary>
    /// Nullable, so a payload without this key leaves the value null rather than zero.
    /// </summary>
    [JsonPropertyName("expires_in")]
    public int? ExpiresIn
    {
        get;
        set;
    }

    [JsonPropertyName("scope")]
    public string? Scope
    {
        get;
        set;
    }

    [JsonPropertyName("token_format")]
    public string? TokenFormat
    {
        get;
        set;
    }
}
