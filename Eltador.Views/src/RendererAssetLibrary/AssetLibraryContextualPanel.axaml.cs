using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.RendererAssetLibrary;


namespace Eltador.Views.RendererAssetLibrary;

using Assets = Eltador.Localization.Assets;

public partial class AssetLibraryContextualPanel : UserControl
{
    public static readonly RoutedCommand DiscardCommand = new RoutedCommand("Discard");

    public static readonly DirectProperty<AssetLibraryContextualPanel, bool> DisplaySingleAssetPlacementHintProperty = AvaloniaProperty.RegisterDirect<AssetLibraryContextualPanel, bool>(nameof(DisplaySingleAssetPlacementHint), o => o.DisplaySingleAssetPlacementHint);

    public static readonly DirectProperty<AssetLibraryContextualPanel, bool> DisplayInputFieldsForTranslationToolProperty = AvaloniaProperty.RegisterDirect<AssetLibraryContextualPanel, bool>(nameof(DisplayInputFieldsForTranslationTool), o => o.DisplayInputFieldsForTranslationTool);

    public static readonly DirectProperty<AssetLibraryContextualPanel, bool> DisplayInputFieldsForRotationToolProperty = AvaloniaProperty.RegisterDirect<AssetLibraryContextualPanel, bool>(nameof(DisplayInputFieldsForRotationTool), o => o.DisplayInputFieldsForRotationTool);

    public static readonly DirectProperty<AssetLibraryContextualPanel, bool> DisplayInputFieldsForScalingToolProperty = AvaloniaProperty.RegisterDirect<AssetLibraryContextualPanel, bool>(nameof(DisplayInputFieldsForScalingTool), o => o.DisplayInputFieldsForScalingTool);

    public static readonly DirectProperty<AssetLibraryContextualPanel, bool> IsMultiPlacementControlPanelVisibleProperty = AvaloniaProperty.RegisterDirect<AssetLibraryContextualPanel, bool>(nameof(IsMultiPlacementControlPanelVisible), o => o.IsMultiPlacementControlPanelVisible);

    private AssetInteractionTool? ActiveTool => ViewModel.Scene.Assets.ActiveTool;

    public bool DisplaySingleAssetPlacementHint => ActiveTool == AssetInteractionTool.Placement && !ViewModel.Scene.IsPlaceholderCreationInProgress;

    public bool DisplayInputFieldsForTranslationTool => ActiveTool == AssetInteractionTool.Translation;

    public bool DisplayInputFieldsForRotationTool => ActiveTool == AssetInteractionTool.Rotation;

    public bool DisplayInputFieldsForScalingTool => ActiveTool == AssetInteractionTool.Scaling;

    public bool IsMultiPlacementControlPanelVisible => ActiveTool == AssetInteractionTool.MultiObjectPlacement;

    static AssetLibraryContextualPanel()
    {
        DataValidationErrors.HasErrorsProperty.Changed.AddClassHandler<Control>((sender, _) =>
        {
            var panel = sender.FindAncestorOfType<AssetLibraryContextualPanel>();
            if (panel != null)
            {
                RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(panel));
            }
        });
    }

    public AssetLibraryContextualPanel()
    {
        AvaloniaContext.Current.Resolve(out _assetPlacementUiCommands);

        AvaloniaContext.Current.Resolve(out AssetLibraryPanelViewModel viewModel);
        DataContext = ViewModel = viewModel;

        PropertyChangedWeakEventManager.AddHandler(ViewModel.Scene.Assets, RendererAssetPlacement_PropertyChanged, this, new[] { nameof(ViewModel.Scene.Assets.HasPendingChanges), nameof(ViewModel.Scene.Assets.ActiveTool) });
        InitializeComponent();
    }

    private void RaisePropertyChangedEvents()
    {
        RaisePropertyChanged(DisplaySingleAssetPlacementHintProperty, !DisplaySingleAssetPlacementHint, DisplaySingleAssetPlacementHint);
        RaisePropertyChanged(IsMultiPlacementControlPanelVisibleProperty, !IsMultiPlacementControlPanelVisible, IsMultiPlacementControlPanelVisible);
        RaisePropertyChanged(DisplayInputFieldsForTranslationToolProperty, !DisplayInputFieldsForTranslationTool, DisplayInputFieldsForTranslationTool);
        RaisePropertyChanged(DisplayInputFieldsForRotationToolProperty, !DisplayInputFieldsForRotationTool, DisplayInputFieldsForRotationTool);
        RaisePropertyChanged(DisplayInputFieldsForScalingToolProperty, !DisplayInputFieldsForScalingTool, DisplayInputFieldsForScalingTool);
    }

    private void RendererAssetPlacement_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        Dispatcher.UIThread.Post(() =>
        {
            RaisePropertyChangedEvents();

            RoutedCommand.InvalidateRequerySuggested(TopLevel.GetTopLevel(this));
        });
    }

    private void Save_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = ViewModel.Scene.Assets.HasPendingChanges && !this.HasDataValidationErrors();
    }

    private void Discard_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = ViewModel.Scene.Assets.HasPendingChanges;
    }

    private async void Save_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        EltadorWindow window = EltadorWindow.GetWindow(this);
        // This method shows a message box, if failed, hence this try/catch block
        try
        {
            await _assetPlacementUiCommands.SaveAsync(window);
        }
        catch
        {
            MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Assets.Placement_Apply_Button, Assets.Placement_ApplyingChangesFailed_Body, (MessageBoxFooterBuilder b) => b.WithOkButton());
        }
    }

    private async void Discard_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        EltadorWindow window = EltadorWindow.GetWindow(this);
        await _assetPlacementUiCommands.DiscardAsync(window);
    }

    private void ResetScale(object? sender, RoutedEventArgs e)
    {
        ViewModel.AssetTransformationViewModel.ScaleValue = 100f;
    }

    private void ResetRotation(object? sender, RoutedEventArgs e)
    {
        ViewModel.AssetTransformationViewModel.XRotationValue = 0f;
        ViewModel.AssetTransformationViewModel.YRotationValue = 0f;
        ViewModel.AssetTransformationViewModel.ZRotationValue = 0f;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var baseResult = base.MeasureOverride(availableSize);

        var singleAssetControlsWidth = ButtonsGrid.IsEffectivelyVisible
            ? TotalWidth(ButtonsGrid) + SingleAssetGrid.Children.Max(TotalWidth)
            : 0;
        var multiAssetPlacementControlsWidth = MultiAssetPlacementControls.IsEffectivelyVisible
            ? EltadorApp.GetIdealSize(MultiAssetPlacementControls)?.Width ?? 0
            : 0;

        EltadorApp.SetIdealSize(this, new(Math.Max(singleAssetControlsWidth, multiAssetPlacementControlsWidth), baseResult.Height));
        return baseResult;

        static double TotalWidth(Control control)
        {
            return control.DesiredSize.Width + control.Margin.Left + control.Margin.Right;
        }
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        var nameScope = this.FindNameScope();
        AssetLibraryContextualPanelHost = nameScope?.Find<UserControl>("AssetLibraryContextualPanelHost");
        SingleAssetGrid = nameScope?.Find<Grid>("SingleAssetGrid");
        ButtonsGrid = nameScope?.Find<UniformGrid>("ButtonsGrid");
        MultiAssetPlacementControls = nameScope?.Find<MultiAssetPlacementControls>("MultiAssetPlacementControls");
    }
}
