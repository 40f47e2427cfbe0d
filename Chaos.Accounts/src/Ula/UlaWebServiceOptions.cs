/*
 * Supplies setup for the local account service: an extension that builds its endpoint from an info
 * provider, and one shared set of client options. Those options pair camel-case, case-insensitive,
 * indented JSON with a source-generated context, so serialization through them covers only the
 * message types listed on that context.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Chaos.Accounts.Ula.Serialization;
using Chaos.Accounts.Ula.Client;
using Chaos.Accounts.Ula.Dto;
using Chaos.Accounts.Utils;
using Chaos.WebServices;
using Chaos.WebServices.Endpoints;


namespace Chaos.Accounts.Ula;

public static partial class UlaWebServiceOptions
{
    public static IEndpoint UseUlaEndpoint(
        this IEnvironments @as,
        IUlaInfoProvider ulaInfoProvider)
    {
        // Each call creates a separate endpoint around the given provider.
        return new UlaEndpoint(ulaInfoProvider);
    }
    
    /// <summary>
    /// Built once when the type initializes and returned on every access, so all callers share one
    /// options instance.
    /// </summary>
    public static ApiClientOptions ApiClientOptions { get; } = new()
    {
        JsonSerializerOptions = new()
        {
            TypeInfoResolver = UlaApiClientJsonSerializerContext.Default,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            WriteIndented = true
        }
    };

    [JsonSerializable(typeof(ListAccountResponse))]
    [JsonSerializable(typeof(ActiveAccountResponse))]
    [JsonSerializable(typeof(AccountEventResponse))]
    [JsonSerializable(typeof(LoginAccountRequest))]
    [JsonSerializable(typeof(LogoutAccountRequest))]
    [JsonSerializable(typeof(LogoutUrlResponse))]
    [JsonSerializable(typeof(SwitchAccountRequest))]
    [JsonSerializable(typeof(RegisterRequest))]
    [JsonSerializable(typeof(StatusResponse))]
    [JsonSerializable(typeof(VersionResponse))]
    private partial class UlaApiClientJsonSerializerContext : JsonSerializerContext;
}
