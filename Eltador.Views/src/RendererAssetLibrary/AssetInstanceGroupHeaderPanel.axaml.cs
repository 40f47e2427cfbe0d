using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.Views.RendererAssetLibrary;

public class AssetInstanceGroupHeaderPanel : UserControl
{
    public static readonly RoutedCommand ResetAllCommand = new("ResetAll");
   
    AssetSelectionViewModel ViewModel => (AssetSelectionViewModel)DataContext!;

    public AssetInstanceGroupHeaderPanel()
    {
        InitializeComponent();
    }

    private void ResetAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = e.Parameter is AssetInstanceGroupEditingViewModel { AnyAssetsCustomized: true };
    }

    private void ResetAll_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        var viewModel = (AssetInstanceGroupEditingViewModel)e.Parameter!;
        viewModel.ResetCustomizations();
    }

    private void NavigateBack_Click(object? sender, RoutedEventArgs e)
    {
        ViewModel.EditGroup(null);
    }

    private void OpenContextMenu(object? sender, RoutedEventArgs e)
    {
        var button = (Control)sender!;
        if (button.ContextMenu is { } contextMenu)
        {
            contextMenu.PlacementTarget = button;
            contextMenu.Open();
        }
    }

    private void IgnoreContextRequested(object? sender, ContextRequestedEventArgs e)
    {
        e.Handled = true;
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
