using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Autofac;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;

using Eltador.AvaloniaTheme;
using Eltador.Progress;
using Eltador.ViewModels;
using Eltador.Views.Help;
using Eltador.Views.Licensing;
using Eltador.Views.RendererInput;

namespace Eltador.Views;

/// <summary>
/// The renderer's main window: a tab strip of the GUI modes, the side panel of the current mode, its
/// strip over the renderer, the help panel, the renderer's surface and the progress of operations
/// running on the renderer. A mode's panels are created when the mode is entered and dropped when it
/// is left. The renderer's keys go to the side panel first, then switch the modes.
/// </summary>
[LicenseRequired]
public partial class RendererWindow : EltadorWindow, IRendererWindow, IRendererProgressOverlay
{
    /// <summary>The modes the tab strip and the keys switch to, in the strip's order, with their fixed keys.</summary>
    private static readonly (GuiMode Mode, PhysicalKey Key)[] ModeKeys =
    [
        (GuiMode.Bim, KeyInputMap.BimToggleKey),
        (GuiMode.Collaboration, KeyInputMap.CollaborationToggleKey),
        (GuiMode.Video, KeyInputMap.VideoEditorKey),
        (GuiMode.ViewManager, KeyInputMap.ViewManagementKey),
        (GuiMode.AssetLibrary, KeyInputMap.AssetPlacementKey),
        (GuiMode.SiteContext, KeyInputMap.SiteContextKey),
        (GuiMode.BuildingPerformance, KeyInputMap.BuildingPerformanceKey),
        (GuiMode.LightManagement, KeyInputMap.LightManagementKey),
    ];

    /// <summary>The mode without a side panel, the one Esc and a second press of a mode's key go back to.</summary>
    private const GuiMode NoPanelMode = GuiMode.Idle;

    private readonly IApplicationState _applicationState;
    private readonly ILifetimeScope _scope;
    private readonly ILogger _logger;
    private readonly IReadOnlyDictionary<GuiMode, RendererModePanels> _modePanels;
    private bool _isSwitching;
    private bool _closeConfirmed;

    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public RendererWindow()
    {
        AvaloniaContext.Current.Resolve(out _applicationState);
        AvaloniaContext.Current.Resolve(out _scope);
        AvaloniaContext.Current.Resolve(out _logger);
        AvaloniaContext.Current.Resolve(out IEnumerable<RendererModePanels> modePanels);
        AvaloniaContext.Current.Resolve(out KeyInputHandler keyInputHandler);
        _modePanels = modePanels.GroupBy(p => p.Mode).ToDictionary(g => g.Key, g => g.Last());

        InitializeComponent();

        RendererSurface.Content = _scope.ResolveOptionalKeyed<Control>(nameof(RendererSurface));
        ModeBar.ItemsSource = ModeKeys
            .Where(m => _modePanels.ContainsKey(m.Mode))
            .Select(m => new TabStripItem
            {
                Tag = m.Mode,
                Content = GuiModeHeaderConverter.Convert(m.Mode),
                IsEnabled = _applicationState.CanEnterGuiMode(m.Mode),
            })
            .ToList();

        _applicationState.GuiModeChanged += OnGuiModeChanged;
        _applicationState.GuiModeAvailabilityChanged += OnGuiModeAvailabilityChanged;
        keyInputHandler.KeyDown += OnRendererKeyDown;
        Closed += (_, _) =>
        {
            _applicationState.GuiModeChanged -= OnGuiModeChanged;
            _applicationState.GuiModeAvailabilityChanged -= OnGuiModeAvailabilityChanged;
            keyInputHandler.KeyDown -= OnRendererKeyDown;
        };
        ShowPanels(_applicationState.GuiMode);
    }

    public EltadorWindow Window => this;

    public Control RendererPanel => RendererSurface;

    public PixelRect RendererScreenGeometry =>
        new(RendererSurface.PointToScreen(default), PixelSize.FromSize(RendererSurface.Bounds.Size, RenderScaling));

    /// <summary>The side panel of the current mode, null in a mode without one.</summary>
    public Control? SidePanel => SidePanelHost.Content as Control;

    /// <summary>The strip over the renderer of the current mode, null in a mode without one.</summary>
    public Control? ContextualPanel => ContextualPanelHost.Content as Control;

    public Control? HelpPanel => HelpPanelHost.Content as Control;

    /// <summary>Shows the operation's progress over the renderer until it completes.</summary>
    public void ShowProgress(IProgressInfo progressInfo)
    {
        Dispatcher.UIThread.VerifyAccess();
        ProgressHost.DataContext = progressInfo;
        ProgressHost.IsVisible = !progressInfo.Completed;
        progressInfo.Finished += (_, _) => Dispatcher.UIThread.Post(() =>
        {
            if (ProgressHost.DataContext == progressInfo)
            {
                ProgressHost.IsVisible = false;
                ProgressHost.DataContext = null;
            }
        });
    }

    /// <summary>
    /// Enters the mode, or leaves it for the mode without a panel when it is the current one. The
    /// side panel with unsaved work asks first; cancelling keeps the mode.
    /// </summary>
    public async Task SwitchGuiModeAsync(GuiMode mode)
    {
        var target = _applicationState.GuiMode == mode ? NoPanelMode : mode;
        if (_isSwitching || target == _applicationState.GuiMode)
        {
            return;
        }
        _isSwitching = true;
        try
        {
            if (SidePanel is IPromptSave { SavePromptRequired: true } promptSave
                && await promptSave.PromptForUnsavedChangesAsync(true) == DialogResult.Cancel)
            {
                return;
            }
            if (!await _applicationState.TryEnterGuiModeAsync(target))
            {
                _logger.LogInformation($"The {target} mode is not available.");
            }
        }
        finally
        {
            _isSwitching = false;
            SelectTab(_applicationState.GuiMode);
        }
    }

    /// <summary>Unsaved work of the side panel is asked for, without a way to cancel, before the window closes.</summary>
    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        if (!_closeConfirmed && SidePanel is IPromptSave { SavePromptRequired: true } promptSave)
        {
            e.Cancel = true;
            promptSave.PromptForUnsavedChangesAsync(false).ContinueWith(_ =>
            {
                _closeConfirmed = true;
                Close();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    private void OnGuiModeChanged(object? sender, GuiModeChangedEventArgs e) =>
        Dispatcher.UIThread.Post(() => ShowPanels(e.NewMode));

    private void OnGuiModeAvailabilityChanged(object? sender, GuiModeAvailabilityChangedEventArgs e) =>
        Dispatcher.UIThread.Post(() =>
        {
            foreach (var item in ModeBar.Items.OfType<TabStripItem>().Where(i => Equals(i.Tag, e.Mode)))
            {
                item.IsEnabled = e.IsAvailable;
            }
        });

    /// <summary>Creates the panels of the mode (in the window's scope, so each entry gets new ones).</summary>
    private void ShowPanels(GuiMode mode)
    {
        _modePanels.TryGetValue(mode, out var panels);
        SidePanelHost.Content = CreatePanel(panels?.SidePanel);
        ContextualPanelHost.Content = CreatePanel(panels?.ContextualPanel);
        SelectTab(mode);
    }

    private Control? CreatePanel(Type? type)
    {
        if (type is null)
        {
            return null;
        }
        try
        {
            return (Control)_scope.Resolve(type);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, $"The panel {type.Name} could not be created.", LogLevel.Error);
            return null;
        }
    }

    private void SelectTab(GuiMode mode) =>
        ModeBar.SelectedItem = ModeBar.Items.OfType<TabStripItem>().FirstOrDefault(i => Equals(i.Tag, mode));

    private void OnRendererKeyDown(object? sender, KeyInputEventArgs e)
    {
        if (SidePanel is IKeyInput sidePanel && sidePanel.TryHandleInput(e.Key))
        {
            return;
        }
        if (ContextualPanel is IKeyInput contextualPanel && contextualPanel.TryHandleInput(e.Key))
        {
            return;
        }
        if (e.Key == KeyInputMap.HelpPanelToggleKey)
        {
            HelpPanelHost.Content = HelpPanelHost.Content is null ? _scope.ResolveOptionalKeyed<Control>(nameof(HelpPanel)) : null;
            return;
        }
        if (e.Key == KeyInputMap.EscapeKey)
        {
            if (_applicationState.GuiMode != NoPanelMode)
            {
                _ = SwitchGuiModeAsync(_applicationState.GuiMode);
            }
            return;
        }
        foreach (var (mode, key) in ModeKeys)
        {
            if (key == e.Key && _modePanels.ContainsKey(mode) && _applicationState.CanEnterGuiMode(mode))
            {
                _ = SwitchGuiModeAsync(mode);
                return;
            }
        }
    }

    private void ModeBar_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is TabStrip { SelectedItem: TabStripItem { Tag: GuiMode mode } } && mode != _applicationState.GuiMode)
        {
            _ = SwitchGuiModeAsync(mode);
        }
    }

    private void ProgressCancelButton_Click(object? sender, RoutedEventArgs e) =>
        (ProgressHost.DataContext as IProgressInfo)?.Cancel();
}

/// <summary>The tab strip of the GUI modes: no tab is selected in the mode without a panel.</summary>
public class ModeTabStrip : TabStrip
{
    static ModeTabStrip() => SelectionModeProperty.OverrideDefaultValue<ModeTabStrip>(SelectionMode.Single);

    protected override Type StyleKeyOverride => typeof(TabStrip);
}
