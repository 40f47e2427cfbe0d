/*
 * How an ApiClient writes and reads its JSON bodies.
 */
using System.Text.Json;

namespace Chaos.WebServices;

public sealed class ApiClientOptions
{
    public JsonSerializerOptions JsonSerializerOptions { get; init; } = new(JsonSerializerDefaults.Web);
}
