/*
 * One converter serves every OneOrMany<T> by matching the open generic type. Reading picks the
 * constructor from the shape of the JSON, and writing picks the shape from IsMany, so a value
 * keeps its form through a round trip.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eltador.WebServices.Serialization;

/// <summary>
/// Writes a <see cref="OneOrMany{T}"/> as its single value or as an array, and reads either.
/// </summary>
public class OneOrManyJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) =>
        objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(OneOrMany<>);

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        if (token.Type == JTokenType.Null)
            return null;
        var itemType = objectType.GetGenericArguments()[0];
        // An array is read as List<T> and a scalar as T, so Activator picks the list or the
        // single-value constructor. E.g. [1,2] gives IsMany true, while 1 gives false.
        var value = token is JArray
            ? token.ToObject(typeof(List<>).MakeGenericType(itemType), serializer)
            : token.ToObject(itemType, serializer);
        return Activator.CreateInstance(objectType, value);
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // dynamic is used because T is known only at run time here.
        dynamic oneOrMany = value!;
        if (oneOrMany.IsMany)
            serializer.Serialize(writer, oneOrMany.Values);
        else
            serializer.Serialize(writer, oneOrMany.Values[0]);
    }
}
