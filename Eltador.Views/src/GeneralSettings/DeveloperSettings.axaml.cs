/*
 * Code-behind for the developer settings view, which pulls its services from `AvaloniaContext` and
 * uses the resolved `DeveloperSettingsViewModel` as its data context. While the view is alive,
 * Eltador start and stop events make the routed commands re-check whether they can run. The
 * handlers cover several tasks: choosing the folder that holds the renderer library, shutting the
 * application down, opening logs, and exporting either the world graph or the latest impact room
 * analysis. Each export goes through an Avalonia save picker and continues only when the chosen
 * file has a local path. The optional services are null-checked before use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.Cad.Documents;
using Eltador.RendererApi;
using Eltador.ViewModels;
using Eltador.ViewModels.GeneralSettings;
using EltadorScene = Eltador.ViewModels.EltadorScene;

namespace Eltador.Views.GeneralSettings;

public partial class DeveloperSettings : UserControl
{
    /// <summary>
    /// Static command identities shared by every instance of the view; the strings are the command
    /// names.
    /// </summary>
    public static readonly RoutedCommand RestartEltadorCommand = new RoutedCommand("RestartEltador");
    public static readonly RoutedCommand OpenLogsCommand = new RoutedCommand("OpenLogs");
    public static readonly RoutedCommand ExportWorldGraphForGodinCommand = new RoutedCommand("ExportWorldGraphForGodin");
    public static readonly RoutedCommand ExportImpactRoomVisualizationCommand = new RoutedCommand("ExportImpactRoomVisualization");

    private readonly IEltadorInstance _eltadorInstance;
    private readonly DeveloperSettingsViewModel _developerSettingsViewModel;
    private readonly ICadDocuments _cadDocuments;
    /// <summary>
    /// The last three fields may remain null when no service is registered, so every use of them is
    /// guarded.
    /// </summary>
    private readonly Func<EltadorScene>? _getEltadorScene;
    private readonly IWorldGraphWriter? _worldGraphWriter;
    private readonly ImpactRoomDataSerializer? _impactRoomDataSerializer;

    public DeveloperSettings()
    {
        AvaloniaContext.Current.Resolve(out _eltadorInstance);
        AvaloniaContext.Current.Resolve(out _developerSettingsViewModel);
        AvaloniaContext.Current.Resolve(out _cadDocuments);
        AvaloniaContext.Current.ResolveOptional(ref _getEltadorScene);
        AvaloniaContext.Current.ResolveOptional(ref _worldGraphWriter);

        // The serializer is only resolved on Windows, matching the platform attribute on its
        // export handler.
        if (OperatingSystem.IsWindows())
        {
            AvaloniaContext.Current.ResolveOptional(ref _impactRoomDataSerializer);
        }

        DataContext = _developerSettingsViewModel;

        // Listens for changes to Eltador start/stop and menu items should be re-enabled.
        _eltadorInstance.AddStartedWeakEventHandler(EltadorInstance_StartStop, this);
        // Both events share one handler, and weak subscription ties it to this view's lifetime.
        _eltadorInstance.AddStoppedWeakEventHandler(EltadorInstance_StartStop, this);

        InitializeComponent();

    }

    /// <summary>
    /// Invalidating requery makes each routed command re-evaluate whether it can execute after a
    /// start or stop.
    /// </summary>
    private void EltadorInstance_StartStop(object? sender, EventArgs e)
    {
        // Prevent the command from being invoked while Eltador is running.
        RoutedCommand.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Opens a picker filtered to the platform's renderer library, warns on a name mismatch, and
    /// stores the chosen file's directory in the view model.
    /// </summary>
    private async void OnSelectRendererBinariesPath(object? sender, RoutedEventArgs e)
    {
        EltadorWindow? ownerWindow = EltadorWindow.GetWindow(this);
        IStorageProvider? storageProvider = ownerWindow!.StorageProvider;
        // The dialog starts in the currently configured renderer folder when that path resolves to
        // a folder.
        IStorageFolder? suggestedFolder = await storageProvider.TryGetFolderFromPathAsync(_developerSettingsViewModel.RendererBinariesPath);

        var rendererLibraryName = string.Empty;

        // Only Windows and macOS set a library name; the name is used both as the picker filter
        // and in the later name check.
        if (OperatingSystem.IsWindows())
        {
            rendererLibraryName = "Eltador.Renderer.dll";
        }
#pragma warning disable CA1416
        else if (OperatingSystem.IsMacOS())
        {
            rendererLibraryName = "libEltador.Renderer.dylib";
        }
#pragma warning restore CA1416

        var filePickerOptions = new FilePickerOpenOptions
        {
            Title = "Select an Eltador Renderer Library",
            SuggestedStartLocation = suggestedFolder,
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                new FilePickerFileType("Eltador Renderer Library")
                {
                    // The pattern is the exact file name, so the filter shows only that library
                    // file.
                    Patterns = new[] { rendererLibraryName }
                }
            }
        };

        IReadOnlyList<IStorageFile> result = await storageProvider.OpenFilePickerAsync(filePickerOptions);

        // A cancelled picker returns an empty list, which leaves the setting unchanged.
        if (result.Count == 0)
        {
            return;
        }

        string filePath = result[0].TryGetLocalPath()!;

        string fileName = System.IO.Path.GetFileName(filePath);
        // The comparison ignores case, so "eltador.renderer.DLL" on Windows passes without a
        // prompt, while any other name asks the user to confirm.
        if (!string.Equals(rendererLibraryName, fileName, StringComparison.InvariantCultureIgnoreCase))
        {
            string problemWithFile = $"Expected:\t{rendererLibraryName}\nSelected:\t{fileName}\n\nAre you sure this is right?";
            DialogResult dialogResult = await MessageBox.ShowAsync
            (
                ownerWindow,
                filePickerOptions.Title,
                problemWithFile,
                builder => builder.WithYesButton().WithNoButton()
            );

            // Any answer other than Yes keeps the previous path.
            if (dialogResult != DialogResult.Yes)
            {
                return;
            }
        }

        string? directory = System.IO.Path.GetDirectoryName(filePath);
        // The directory is stored, not the file: "C:\r\Eltador.Renderer.dll" becomes "C:\r".
        _developerSettingsViewModel.RendererBinariesPath = directory!;
    }

    private void RestartEltador_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        // Gracefully close the application.
        if (Avalonia.Application.Current?.ApplicationLifetime is IControlledApplicationLifetime applicationLifetime)
        {
            // This handler only requests shutdown; when the lifetime is not controllable, nothing
            // happens.
            applicationLifetime.Shutdown();
        }
    }

    private void OpenLogs_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        // Opening the logs is left entirely to the view model.
        _developerSettingsViewModel.OpenLogs();
    }

    private async void ExportWorldGraphForGodin_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        // The active document's name is offered as the default file name.
        var savePickerOptions = new FilePickerSaveOptions()
        {
            SuggestedFileName = _cadDocuments.ActiveDocument.Name,
            FileTypeChoices = new[]
            {
                new FilePickerFileType("World Files")
                {
                    Patterns = new[] { "*.world" },
                }
            }
        };

        EltadorWindow? ownerWindow = EltadorWindow.GetWindow(this);
        IStorageFile? selectedFile =
            await ownerWindow!.StorageProvider.SaveFilePickerAsync(savePickerOptions);

        // The picker is shown regardless, but writing happens only when both optional services
        // exist and the choice has a local path.
        if (_worldGraphWriter is not null && _getEltadorScene is not null)
        {
            string? filePath = selectedFile?.TryGetLocalPath();
            if (filePath is not null)
            {
                // The scene is fetched through the factory at export time, so the current flat
                // world handle is used.
                await _worldGraphWriter.SaveWorldAsync(_getEltadorScene().FlatWorldHandle, filePath);
            }
        }
    }

    /// <summary>
    /// Windows-only, matching where the serializer is resolved.
    /// </summary>
    [SupportedOSPlatform("windows")]
    private async void ExportImpactRoomVisualization_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        // Matches both a missing serializer and one reporting it cannot serialize; in either case
        // the user is told and nothing is saved.
        if (_impactRoomDataSerializer is not {CanSerialize: true })
        {
            // notifies the user the data cannot be serialized
            EltadorWindow? owningWindow = EltadorWindow.GetWindow(this);
            await MessageBox.ShowAsync
            (
                owningWindow,
                "Cannot Export Room Data",
                "Unable to export room data. Please open and run Eltador Impact at least once.",
                builder => builder.WithOkButton()
            );
            return;
        }

        var savePickerOptions = new FilePickerSaveOptions()
        {
            SuggestedFileName = _cadDocuments.ActiveDocument.Name,
            FileTypeChoices = new[]
            {
                new FilePickerFileType("Json Files")
                {
                    Patterns = new[] { "*.json" }
                }
            }
        };

        EltadorWindow? ownerWindow = EltadorWindow.GetWindow(this);
        IStorageFile? selectedFile =
            await ownerWindow!.StorageProvider.SaveFilePickerAsync(savePickerOptions);

        string? filePath = selectedFile?.TryGetLocalPath();
        if (filePath is not null)
        {
            // The earlier property pattern guarantees the serializer is non-null here.
            await _impactRoomDataSerializer.SaveLatestAnalysisAsync(filePath);
        }
    }
}
