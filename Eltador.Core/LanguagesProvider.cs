using System.Globalization;

namespace Eltador.EltadorSettings.Localization;

/// <summary>
/// The language the user interface shows in this session: the UI culture it was started with (a
/// changed language setting takes effect at the next start).
/// </summary>
public class LanguagesProvider : ILanguagesProvider
{
    public CultureInfo ActiveLanguage => CultureInfo.CurrentUICulture;
}
