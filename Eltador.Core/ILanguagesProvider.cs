using System.Globalization;

namespace Eltador.EltadorSettings.Localization;

/// <summary>The language the user interface shows.</summary>
public partial interface ILanguagesProvider
{
    CultureInfo ActiveLanguage { get; }
}
