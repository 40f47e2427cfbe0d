namespace Eltador.Localization.Dto;

/// <summary>
/// One text in several languages, keyed by culture name ("en-US").
/// </summary>
public class LocalizedString : Dictionary<string, string>
{
}
