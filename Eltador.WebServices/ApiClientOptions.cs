using Newtonsoft.Json;

namespace Eltador.WebServices;

/// <summary>
/// How a client writes and reads JSON; the settings object is created here so that options can
/// add converters to it in an initializer.
/// </summary>
public class ApiClientOptions
{
    public JsonSerializerSettings SerializerSettings { get; } = new();
}
