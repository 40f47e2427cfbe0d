/*
 * Holds the service's settings as a tree of nested sections, each filled once during JSON
 * deserialization and read-only afterwards through init accessors. Because nearly every property
 * is required, System.Text.Json rejects a settings document that omits one, so every section and
 * property other than the OAuth scopes must appear in the file.
 */
namespace Chaos.Accounts.Utils;

public class UlaSettings
{
    public required BackendSettings Backend { get; init; }
    public required ApplicationSettings Application { get; init; }
    public required HttpSettings Http { get; init; }
    public required OAuthSettings Oauth { get; init; }
    public required SsoSettings Sso { get; init; }
    public required DbSettings Db { get; init; }
    public required AuthTokenSettings AuthToken { get; init; }
    public required ProxySettings Proxy { get; init; }

    #region Nested Settings Classes

    public class BackendSettings
    {
        public required string Url { get; init; }
    }

    public class ApplicationSettings
    {
        /// <summary>
        /// Explicit names bind these properties to the lowercase and snake_case keys in the file
        /// instead of their C# names.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("loglevel")]
        public required string LogLevel { get; init; }
        [System.Text.Json.Serialization.JsonPropertyName("logs_dir")]
        public required string LogDirectory { get; init; }
    }

    public class HttpSettings
    {
        // Hostname or IP address with Port number
        public required string Host { get; init; }          

        /// <summary>
        /// Timeouts are raw numbers; this class applies no unit or conversion to them.
        /// </summary>
        public required long ReadTimeout { get; init; }     

        public required long WriteTimeout { get; init; }   

        public required long IdleTimeout { get; init; }

        public required long ShutdownTimeout { get; init; } 
    }

    public class OAuthSettings
    {
        public required string RedirectPath { get; init; }
        public required string ClientId { get; init; }
        /// <summary>
        /// The only optional setting: it stays null when the file gives no scopes.
        /// </summary>
        public string[]? Scopes { get; init; }
        public required long DialTimeout { get; init; }
        public required long Timeout { get; init; }
    }

    public class SsoSettings
    {
        public required long DialTimeout { get; init; }
        public required long Timeout { get; init; }
    }

    public class DbSettings
    {
        public required string Path { get; init; }
        [System.Text.Json.Serialization.JsonPropertyName("dbname")]
        public required string DatabaseName { get; init; }
        [System.Text.Json.Serialization.JsonPropertyName("username")]
        public required string UserName { get; init; }
    }

    public class AuthTokenSettings
    {
        public required long Expiration { get; init; }
    }

    public class ProxySettings
    {
        /// <summary>
        /// Kept as a string, so the JSON value must be quoted text; an unquoted true or false fails
        /// deserialization.
        /// </summary>
        public required string Enabled { get; init; }
        public required string Url { get; init; }
    }
    #endregion
}
