/*
 * A text with its translations keyed by locale name (e.g. "de-DE"); Default is the untranslated
 * text.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

public sealed class LocalizedString(string @default, IReadOnlyDictionary<string, string> localized)
{
	public string Default { get; } = @default;
	public IReadOnlyDictionary<string, string> Localized { get; } = localized;
}
