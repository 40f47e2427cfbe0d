namespace Eltador.Settings;

/// <summary>The user's language setting.</summary>
public interface ILanguageSettingProvider
{
}
