/*
 * Converts a DateTime to and from a JSON number of whole seconds since the Unix epoch; reading
 * always yields a UTC DateTime.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
namespace Chaos.Accounts.Ula.Serialization;

public class UnixSecondsDateTimeConverter : JsonConverter<DateTime>
{
    public override DateTime Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
        => DateTimeOffset.FromUnixTimeSeconds(reader.GetInt64()).UtcDateTime;

    public override void Write(
        Utf8JsonWriter writer,
        DateTime value,
        JsonSerializerOptions options)
    {
        // A Utc-kind value maps with zero offset, while a Local or Unspecified value is taken as
        // local time; any fraction of a second is dropped.
        var seconds = new DateTimeOffset(value).ToUnixTimeSeconds();
        writer.WriteNumberValue(seconds);
    }
}
