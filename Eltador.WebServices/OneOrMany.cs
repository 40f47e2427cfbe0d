using System.Collections;
using Eltador.WebServices.Serialization;
using Newtonsoft.Json;

namespace Eltador.WebServices;

/// <summary>
/// A criterion that is one value or a list of values; on the wire a single value or an array.
/// </summary>
[JsonConverter(typeof(OneOrManyJsonConverter))]
public class OneOrMany<T> : IEnumerable<T>
{
    public OneOrMany(T value)
    {
        Values = new[] { value };
    }

    public OneOrMany(IEnumerable<T> values)
    {
        Values = values.ToArray();
        IsMany = true;
    }

    public IReadOnlyList<T> Values { get; }

    public bool IsMany { get; }

    public static implicit operator OneOrMany<T>(T value) => new(value);

    public IEnumerator<T> GetEnumerator() => Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
