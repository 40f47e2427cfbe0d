using Avalonia;
using Avalonia.Controls;

namespace Eltador.AvaloniaTheme;

public static class ControlExtensions
{
    /// <summary>Adds or removes a style class.</summary>
    public static void SetClass(this StyledElement element, string className, bool isSet)
    {
        if (isSet)
        {
            element.Classes.Add(className);
        }
        else
        {
            element.Classes.Remove(className);
        }
    }

    /// <summary>The product window a visual is shown in.</summary>
    public static EltadorWindow? GetWindow(this Visual visual) => EltadorWindow.GetWindow(visual);
}
