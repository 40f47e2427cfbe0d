namespace Eltador.Localization.Dto;

/// <summary>
/// Translations of many items: term guid, then item guid, then the text per language.
/// </summary>
public class LocalizedCollection : Dictionary<Guid, Dictionary<Guid, LocalizedString>>
{
}
