namespace Chaos.NotificationManager.Shared.Extensions;

public static class DictionaryExtensions
{
    /// <summary>
    /// The value under key, added as a new TValue first when the key is missing.
    /// </summary>
    public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        where TValue : new()
    {
        if (!dictionary.TryGetValue(key, out var value))
            dictionary[key] = value = new TValue();

        return value;
    }
}
