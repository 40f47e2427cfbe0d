/*
 * Code-behind for a settings window that edits input, spectator size, screenshot hotkey and
 * customization settings. The constructor resolves its view models and services from
 * AvaloniaContext, gives each named control a property created from the current settings data, and
 * disables the window while a view export runs or while API capture is in one of three states.
 * Routed handlers for file picking, anchor radio buttons and default-value commands read the
 * setting object from the source control's DataContext. Closing the window saves the general
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Eltador.ViewModels.Renderer;
using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.BasicTypes;
using Eltador.EltadorSettings;
using Eltador.Views.Hotkeys;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.ViewModels.Settings;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.Views.Settings.RendererWindow;

public partial class EltadorWindowSettings : EltadorWindow
{
    private readonly IApiCaptureState _apiCaptureState;
    private readonly ISettingsDataProvider _settingsDataProvider;
    private readonly IViewExportManager _viewExportManager;
    /// <summary>
    /// Chosen once at type initialization, so the macOS text is fixed for the process lifetime.
    /// </summary>
    public static readonly string ScreenshotKeyHelpText = OperatingSystem.IsMacOS()
        ? Localization.RendererWindowSettings.Input_ScreenshotKey_HelpText_Mac
        : Localization.RendererWindowSettings.Input_ScreenshotKey_HelpText;

    public ViewModels.Settings.RendererWindow.CustomizationSettingsViewModel
        CustomizationSettingsViewModel
    {
        get;
    }

    public LoadingPanelViewModel LoadingPanelViewModel
    {
        get;
    }

    public IEltadorWindowCaptionManager CaptionManager
    {
        get;
    }

    public ViewModels.Settings.RendererWindow.DevicesSettingsViewModel DevicesSettingsViewModel
    {
        get;
    }

    public ViewModels.Settings.RendererWindow.PreferencesSettingsViewModel PreferencesSettingsViewModel
    {
        get;
    }

    /// <summary>
    /// False only when the topmost preference is locked and auralization is unsupported at the same
    /// time.
    /// </summary>
    public bool HasAnyVisiblePreferences => !PreferencesSettingsViewModel.KeepEltadorWindowTopmost.IsLocked ||
                                            PreferencesSettingsViewModel.AuralizationLogic
                                                .IsAuralizationSupported;

    /// <summary>
    /// Registering in the static constructor attaches one class handler for the type, so
    /// ClearFileEvent from any InputFilepath reaches FilePath_ClearFile without per-instance
    /// subscription.
    /// </summary>
    static EltadorWindowSettings() => InputFilepath.ClearFileEvent.AddClassHandler<InputFilepath>(FilePath_ClearFile);

    /// <summary>
    /// The error flag only rejects compiled `new` calls; reflection-based creation can still reach
    /// this constructor.
    /// </summary>
    [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public EltadorWindowSettings()
    {
        CustomizationSettingsViewModel =
            AvaloniaContext.Current.Resolve<ViewModels.Settings.RendererWindow.CustomizationSettingsViewModel>();
        LoadingPanelViewModel = AvaloniaContext.Current.Resolve<LoadingPanelViewModel>();
        CaptionManager = AvaloniaContext.Current.Resolve<IEltadorWindowCaptionManager>();
        _apiCaptureState = AvaloniaContext.Current.Resolve<IApiCaptureState>();
        DevicesSettingsViewModel =
            AvaloniaContext.Current.Resolve<ViewModels.Settings.RendererWindow.DevicesSettingsViewModel>();
        PreferencesSettingsViewModel =
            AvaloniaContext.Current.Resolve<ViewModels.Settings.RendererWindow.PreferencesSettingsViewModel>();
        _settingsDataProvider = AvaloniaContext.Current.Resolve<ISettingsDataProvider>();
        _viewExportManager = AvaloniaContext.Current.Resolve<IViewExportManager>();
        // A weak subscription lets the window be collected while the capture state service lives
        // on; only changes to State trigger the handler.
        PropertyChangedWeakEventManager.AddHandler(_apiCaptureState, ApiCaptureState_OnPropertyChanged, this,
            new[] { nameof(IApiCaptureState.State) });

        // Must run before the named controls below are used, since it loads the markup that
        // creates them.
        InitializeComponent();
        
        var settingsData = _settingsDataProvider.CurrentSettingsData;

        MouseSpeedMultiplier.Content =
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.MouseSpeedMultiplier, float>();

        MouseSmoothing.Content = settingsData.CreateProperty<Eltador.EltadorSettings.Setting.MouseSmoothing, float>();

        MoveSpeedMultiplier.Content =
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.MoveSpeedMultiplier, float>();

        CameraMovementSmoothing.Content =
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.CameraMovementSmoothing, float>();

        MouseInvertX.Content = settingsData.CreateProperty<Eltador.EltadorSettings.Setting.MouseInvertX, bool>();

        MouseInvertY.Content = settingsData.CreateProperty<Eltador.EltadorSettings.Setting.MouseInvertY, bool>();

        GamepadInvertY.Content = settingsData.CreateProperty<Eltador.EltadorSettings.Setting.GamepadInvertY, bool>();

        UseSpaceMouseCheckbox.Content =
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.UseSpaceMouse, bool>();

        SpectatorHeight.Content =
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.SpectatorHeight, float>();

        SpectatorWidth.Content =
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.SpectatorWidth, float>();

        // The hotkey combines two int settings, the modifier keys and the physical key, into one
        // editor.
        ScreenshotHotKey.Content = new HotKey(
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.ScreenshotHotKeyModifierKeys, int>(),
            settingsData.CreateProperty<Eltador.EltadorSettings.Setting.ScreenshotHotKeyPurePhysicalKey, int>());

        // The window is enabled exactly while no export is in progress.
        Bind(
            IsEnabledProperty,
            new Binding(nameof(IViewExportManager.IsExportInProgress)) { Source = _viewExportManager, Converter = BoolConverters.Not });
        
        UseSpaceMouseCheckbox.IsVisible = !OperatingSystem.IsMacOS();
        IconCustomization.IsVisible = !OperatingSystem.IsMacOS();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Settings are saved before base closing logic runs.
        _settingsDataProvider.SaveGeneralSettings();
        base.OnClosed(e);
    }

    private static void FilePath_ClearFile(InputFilepath sender, RoutedEventArgs e)
    {
        // Other DataContexts leave the event unhandled so it keeps routing.
        if (sender.GetValue(DataContextProperty) is SettingsWindowCustomFileData data)
        {
            data.ClearData();
            e.Handled = true;
            // Forces commands such as ApplyDefaultValue to re-query CanExecute now that the file
            // data is cleared.
            RoutedCommand.InvalidateRequerySuggested();
        }
    }

    private void ApiCaptureState_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var captureProcessIsLockingSettings = false;
        // Three capture states lock the settings; every other state re-enables the window.
        switch (_apiCaptureState.State)
        {
            case CaptureStates.PreparingCapture:
            case CaptureStates.ScenePrepared:
            case CaptureStates.RecordingFramesForCapture:
                captureProcessIsLockingSettings = true;
                break;

            default:
                captureProcessIsLockingSettings = false;
                break;
        }

        // The property change may arrive off the UI thread, so IsEnabled is set through the
        // dispatcher; the lock flag is computed before dispatching.
        Dispatcher.UIThread.InvokeAsync(() => { IsEnabled = !captureProcessIsLockingSettings; });
    }

    private static FilePickerFileType Images { get; } = new(Localization.RendererWindowSettings.Customisation_ImageFiles)
    {
        Patterns = [ "*.png", "*.jpg", "*.jpeg", "*.gif", "*.bmp" ],
        MimeTypes = [ "image/*" ],
        AppleUniformTypeIdentifiers = [ "public.image" ]
    };

    /// <summary>
    /// The icon filter is .ico plus every image pattern, MIME type and type identifier from Images.
    /// </summary>
    private static FilePickerFileType Icons { get; } = new(Localization.RendererWindowSettings.Customisation_IconFiles)
    {
        Patterns = [ "*.ico", .. Images.Patterns! ],
        MimeTypes = [ "image/vnd.microsoft.icon", .. Images.MimeTypes! ],
        AppleUniformTypeIdentifiers = [ "com.microsoft.ico", .. Images.AppleUniformTypeIdentifiers! ]
    };
    
    private async Task SelectImageAsync(RoutedEventArgs e)
    {
        // Throws if the source's DataContext is not SettingsWindowCustomFileData.
        var data = (SettingsWindowCustomFileData)((AvaloniaObject)e.Source!).GetValue(DataContextProperty)!;
        var fileTypes = new List<FilePickerFileType>
        {
            data.FileData == CustomizationSettingsViewModel.CustomIconFile.FileData ? Icons : Images
        };

        string? directory;
        try
        {
            // With FilePath "C:\img\a.png" and C:\img existing, the picker starts in C:\img; a
            // missing folder, a null directory or an exception from an invalid path falls back to
            // an empty string, meaning no suggested location.
            directory = Path.GetDirectoryName(data.FilePath);
            if (!Directory.Exists(directory))
            {
                directory = string.Empty;
            }
        }
        catch (Exception)
        {
            directory = string.Empty;
        }

        // Assumes the control is attached to a visual tree whose root is a TopLevel.
        var storageProvider = ((TopLevel)VisualRoot!).StorageProvider;
        var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            FileTypeFilter = fileTypes,
            SuggestedStartLocation = string.IsNullOrEmpty(directory)
                ? null
                : await storageProvider.TryGetFolderFromPathAsync(directory),
            AllowMultiple = false
        });
        // Cancelling, picking nothing or a file without a local path leaves the data unchanged;
        // otherwise both the setting value and the displayed path are updated.
        if (files.Count == 1 && files[0].TryGetLocalPath() is { } path)
        {
            data.FileData.ActiveValue = path;
            data.FilePath = path;
        }
    }

    /// <summary>
    /// Marking the event handled first stops further routing; the task is discarded so the handler
    /// returns while the picker is open.
    /// </summary>
    private void SelectImage(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        _ = SelectImageAsync(e);
    }

    private void AnchorPointRadioButton_OnLoaded(object? sender, RoutedEventArgs e)
    {
        var button = (RadioButton)e.Source!;
        var anchor = (AnchorPoint)button.Tag!;
        button.HorizontalAlignment = AnchorPointToAlignmentConverter.ConvertToHorizontal(anchor);
        button.VerticalAlignment = AnchorPointToAlignmentConverter.ConvertToVertical(anchor);
        // The button starts checked when its tag's integer value equals the stored anchor value.
        button.IsChecked = (int)anchor == CustomizationSettingsViewModel.CustomUiOverlayAnchor.ActiveValue;
        
        // Each anchor button gets a click-tracking id derived from its tag.
        ClickTracking.AddGenerateIdHandler(button, AnchorPointRadioButton_GenerateClickTrackingId);
    }
    
    private void AnchorPointRadioButton_OnChecked(object? sender, RoutedEventArgs e)
    {
        var anchor = (AnchorPoint)((RadioButton)e.Source!).Tag!;
        // The anchor is stored as its integer value, matching the comparison used when the buttons
        // load.
        CustomizationSettingsViewModel.CustomUiOverlayAnchor.SerializedValue = (int)anchor;
    }

    private void AnchorPointRadioButton_GenerateClickTrackingId(object? sender, GenerateIdEventArgs e)
    {
        // The id is the anchor value's ToString text.
        e.Id = ((RadioButton)sender!).Tag!.ToString()!;
        e.Handled = true;
    }

    private void ApplyDefaultValue_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // A missing source or a DataContext that is not ICurrentSingleSetting makes the command
        // unavailable.
        var singleSetting = (e.Source as AvaloniaObject)?.GetValue(DataContextProperty) as ICurrentSingleSetting;
        e.CanExecute = singleSetting is not null && singleSetting.CanSetToDefault;
    }
    
    /// <summary>
    /// Relies on CanExecute having passed; the casts throw if the source or its DataContext does
    /// not fit.
    /// </summary>
    private void ApplyDefaultValue_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        ((ICurrentSingleSetting)((AvaloniaObject)e.Source!).GetValue(DataContextProperty)!).SetToDefault();
    }
}
