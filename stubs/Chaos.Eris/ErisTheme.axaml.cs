/*
 * Stand-in for Chaos.Eris.Avalonia's theme: the Fluent theme plus the brushes, icon themes, button
 * look and text roles the notification manager's views ask for.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace Chaos.Eris.Avalonia;

public partial class ErisTheme : Styles
{
    public static readonly AttachedProperty<TextRole> TextRoleProperty =
        AvaloniaProperty.RegisterAttached<ErisTheme, Control, TextRole>("TextRole", inherits: true);

    public ErisTheme()
    {
        AvaloniaXamlLoader.Load(this);

        foreach (var key in IconKeys.All)
            Resources[key] = ErisIconExtension.GetTheme(key);
    }

    public static TextRole GetTextRole(Control control) => control.GetValue(TextRoleProperty);
    public static void SetTextRole(Control control, TextRole value) => control.SetValue(TextRoleProperty, value);
}
