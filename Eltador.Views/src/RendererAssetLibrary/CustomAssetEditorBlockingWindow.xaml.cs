/*
 * A modal window that stands in while the custom asset editor is open and keeps the user from
 * dismissing it until the editor becomes inactive.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.CustomAssetEditor;

namespace Eltador.Views.RendererAssetLibrary;

public partial class CustomAssetEditorBlockingWindow : DialogWindow
{
    private readonly CustomAssetEditorController _customAssetEditorController;

    public CustomAssetEditorBlockingWindow(CustomAssetEditorController customAssetEditorController)
    {
        InitializeComponent();
        _customAssetEditorController = customAssetEditorController;
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        // A user-initiated close is cancelled while the editor state is not Inactive, but
        // programmatic closes always go through.
        e.Cancel = _customAssetEditorController.State != CustomAssetEditorState.Inactive
                   && !e.IsProgrammatic;
    }

    private void SwitchToAssetEditor_Click(object sender, RoutedEventArgs e)
    {
        // Lets the user bring the actual editor window forward.
        _customAssetEditorController.ActivateEditorWindow();
    }
}
