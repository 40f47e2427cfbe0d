/*
 * A string read from the wire together with its parsed value. Text that does not parse keeps the
 * fallback value; missing text (null or empty, or a default instance) has no value, and reading
 * Value then throws InvalidOperationException.
 */
namespace Chaos.Serialization;

public readonly struct ParsedString<T>
{
    private readonly T _value;

    private ParsedString(string? raw, bool hasValue, bool isParsed, T value)
    {
        Raw = raw;
        HasValue = hasValue;
        IsParsed = isParsed;
        _value = value;
    }

    public string? Raw { get; }

    public bool HasValue { get; }

    /// <summary>
    /// False when the text was missing or fell back to the default value.
    /// </summary>
    public bool IsParsed { get; }

    public T Value => HasValue ? _value : throw new InvalidOperationException("The string has no value.");

    public static ParsedString<T> Parse(TryParse<T> tryParse, string? raw, T fallback)
    {
        if (string.IsNullOrEmpty(raw))
            return new ParsedString<T>(raw, false, false, default!);

        return tryParse(raw, out var value)
            ? new ParsedString<T>(raw, true, true, value)
            : new ParsedString<T>(raw, true, false, fallback);
    }

    public override string ToString() => Raw ?? string.Empty;
}
