/*
 * Reads a JSON string into T with a TryParse method, using the fallback for unknown text, and
 * writes T back as the original text when it has one.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Chaos.Serialization;

public sealed class ParsedStringJsonConverter<T>(TryParse<T> tryParse, T fallback) : JsonConverter<ParsedString<T>>
{
    public override ParsedString<T> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => ParsedString<T>.Parse(tryParse, reader.GetString(), fallback);

    public override void Write(Utf8JsonWriter writer, ParsedString<T> value, JsonSerializerOptions options)
    {
        if (value.Raw is null)
            writer.WriteNullValue();
        else
            writer.WriteStringValue(value.Raw);
    }
}
