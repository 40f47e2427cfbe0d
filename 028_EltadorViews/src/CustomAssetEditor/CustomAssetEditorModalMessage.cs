using Avalonia.Controls;
using Avalonia.Layout;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.CustomAssetEditor;

/// <summary>
/// The message a window shows over its content while the custom asset editor runs, with a button
/// that brings the editor to the front.
/// </summary>
public class CustomAssetEditorModalMessage : UserControl
{
    public CustomAssetEditorModalMessage(CustomAssetEditorController controller)
    {
        var switchButton = new Button
        {
            Content = Localization.Assets.Library_CustomAssetEditor_Switch_Button,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        switchButton.Click += (_, _) => controller.ActivateEditorWindow();
        Content = new StackPanel
        {
            Spacing = 16,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                new Heading2 { Text = Localization.Assets.Library_CustomAssetEditor_Running_Title, HorizontalAlignment = HorizontalAlignment.Center },
                new TextBlock { Text = Localization.Assets.Library_CustomAssetEditor_Running_Body, TextWrapping = Avalonia.Media.TextWrapping.Wrap, MaxWidth = 320 },
                switchButton,
            },
        };
    }
}
