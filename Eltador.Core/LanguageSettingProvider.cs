/*
 * Implements the language-setting interface, which declares no members, as an empty class.
 */
namespace Eltador.Settings;

public class LanguageSettingProvider : ILanguageSettingProvider
{
}
