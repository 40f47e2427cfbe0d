using Avalonia.Controls;
using Avalonia.Layout;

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
            Content = Localization.Assets.AssetEditor_Switch_Button,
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
                new TextBlock { Text = Localization.Assets.AssetEditor_Running_Body, TextWrapping = Avalonia.Media.TextWrapping.Wrap, MaxWidth = 320 },
                switchButton,
            },
        };
    }
}
