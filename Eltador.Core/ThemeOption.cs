/*
 * The two themes the Theme setting can hold.
 */
namespace Eltador.Settings.Styling;

public enum ThemeOption
{
    Light,
    Dark,
}
