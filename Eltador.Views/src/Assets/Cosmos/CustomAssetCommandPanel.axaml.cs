/*
 * Exposes four bindable command properties on a user control, so a parent view can supply the
 * actions the panel triggers. Each CLR property only forwards to GetValue or SetValue on its
 * registered styled property, so values from bindings, styles or code share one store. No other
 * state is kept.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;

namespace Eltador.Views.Assets.Cosmos;

public partial class CustomAssetCommandPanel : UserControl
{
    /// <summary>
    /// The registered name matches the CLR wrapper, so markup can set or bind it by that name. No
    /// default is given, so it reads null until assigned.
    /// </summary>
    public static readonly StyledProperty<ICommand> AddAssetCommandProperty =
        AvaloniaProperty.Register<CustomAssetCommandPanel, ICommand>("AddAssetCommand");

    public static readonly StyledProperty<ICommand> OpenEditorCommandProperty =
        AvaloniaProperty.Register<CustomAssetCommandPanel, ICommand>("OpenEditorCommand");

    public static readonly StyledProperty<ICommand> BatchImportCommandProperty =
        AvaloniaProperty.Register<CustomAssetCommandPanel, ICommand>("BatchImportCommand");

    public static readonly StyledProperty<ICommand> BrowseFolderCommandProperty =
        AvaloniaProperty.Register<CustomAssetCommandPanel, ICommand>("BrowseFolderCommand");

    public CustomAssetCommandPanel()
    {
        // Loads this partial class's markup, which builds the panel's visual content.
        InitializeComponent();
    }

    public ICommand AddAssetCommand
    {
        get => GetValue(AddAssetCommandProperty);
        set => SetValue(AddAssetCommandProperty, value);
    }

    public ICommand OpenEditorCommand
    {
        get => GetValue(OpenEditorCommandProperty);
        set => SetValue(OpenEditorCommandProperty, value);
    }

    public ICommand BatchImportCommand
    {
        get => GetValue(BatchImportCommandProperty);
        set => SetValue(BatchImportCommandProperty, value);
    }

    public ICommand BrowseFolderCommand
    {
        get => GetValue(BrowseFolderCommandProperty);
        set => SetValue(BrowseFolderCommandProperty, value);
    }
}
