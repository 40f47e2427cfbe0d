namespace Eltador;

public static partial class DictionaryExtensions
{
    /// <summary>Adds the value made by addValueFactory, or replaces the present one by updateValueFactory's; returns the stored value.</summary>
    public static TValue AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
        Func<TKey, TValue> addValueFactory, Func<TKey, TValue, TValue> updateValueFactory)
    {
        var value = dictionary.TryGetValue(key, out var present) ? updateValueFactory(key, present) : addValueFactory(key);
        dictionary[key] = value;
        return value;
    }
}
