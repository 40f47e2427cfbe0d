/*
 * A notification text with its translations. The indexer picks the culture's own text, then its
 * parent cultures' (de-AT, then de), then the untranslated text.
 */
using System.Globalization;
using System.Text.Json.Serialization;
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

public sealed class DisplayString
{
    [JsonConstructor]
    public DisplayString(string @default, IReadOnlyDictionary<string, string> localized)
    {
        Default = @default;
        Localized = localized;
    }

    public DisplayString(LocalizedString localizedString) : this(localizedString.Default, localizedString.Localized)
    {
    }

    public string Default { get; }

    public IReadOnlyDictionary<string, string> Localized { get; }

    public string? this[CultureInfo culture]
    {
        get
        {
            for (var c = culture; !string.IsNullOrEmpty(c.Name); c = c.Parent)
                if (Localized.TryGetValue(c.Name, out var text))
                    return text;

            return Default;
        }
    }

    public override string ToString() => Default;
}
