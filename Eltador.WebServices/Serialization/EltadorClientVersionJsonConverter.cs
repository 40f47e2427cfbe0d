using Newtonsoft.Json;

namespace Eltador.WebServices.Serialization;

/// <summary>
/// Writes an <see cref="EltadorClientVersion"/> as its version string and reads it back.
/// </summary>
public class EltadorClientVersionJsonConverter : JsonConverter<EltadorClientVersion>
{
    public override void WriteJson(JsonWriter writer, EltadorClientVersion? value, JsonSerializer serializer) =>
        writer.WriteValue(value?.ToString());

    public override EltadorClientVersion? ReadJson(JsonReader reader, Type objectType, EltadorClientVersion? existingValue,
        bool hasExistingValue, JsonSerializer serializer) =>
        reader.Value is string text ? EltadorClientVersion.Parse(text) : null;
}
