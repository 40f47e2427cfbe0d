/*
 * Launches an external asset editor process with arguments for each mode and tracks whether it is
 * running. Each launch returns a task that completes when that process exits. Only one editor
 * process may exist at a time, and launching, exit handling, window activation and closing all
 * take the same lock. On exit, State returns to NotRunning and the configured flag is rebuilt from
 * the saved settings, so bindings see the current output directory.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Eltador.AvaloniaTheme.Extensions;
using Eltador.Common;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AvaloniaTheme.WindowsInterop;
using Eltador.EltadorSettings.Localization;
using Eltador.Execution;
using Eltador.MacInterop.AppKit;
using Eltador.FileSystem;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.CustomAssetEditor.Settings;

namespace Eltador.Views.CustomAssetEditor;

public class CustomAssetEditorController : ObservableObject
{
    private readonly IProcessProvider _processProvider;
    private readonly ILanguagesProvider _languagesProvider;
    private readonly ICustomAssetSettingsManager _settingsManager;

    private readonly string _editorPath;
    private readonly Lock _stateSync = new Lock();

    private IProcessHandle _processHandle;

    private TaskCompletionSource _taskCompletionSource;
    /// <summary>
    /// The flag is computed on the first read of IsAssetEditorConfigured and replaced with a fresh
    /// Lazy on each exit, so the settings are checked again only after the editor closes.
    /// </summary>
    private Lazy<bool> _isAssetEditorConfigured;

    public bool IsAssetEditorConfigured => _isAssetEditorConfigured.Value;

    public CustomAssetEditorState State
    {
        get => _state;
        private set => SetProperty(ref _state, value);
    }
    private CustomAssetEditorState _state;

    public CustomAssetEditorController(
        IProcessProvider processProvider,
        IApplicationDirectories applicationDirectories,
        ILanguagesProvider languagesProvider,
        ICustomAssetSettingsManager settingsManager)
    {
        _processProvider = processProvider;
        _languagesProvider = languagesProvider;
        _settingsManager = settingsManager;

        _editorPath = applicationDirectories.CustomAssetEditorLauncherExe;

        _isAssetEditorConfigured = new Lazy<bool>(GetIsAssetEditorConfigured);
    }

    private bool GetIsAssetEditorConfigured()
        => !String.IsNullOrEmpty(GetCustomAssetEditorOutputDirectory());

    public Task LaunchBrowserAreaAsync() => StartCustomAssetEditorWithArgumentsAsync();

    public Task LaunchCreateNewAsync() => StartCustomAssetEditorWithArgumentsAsync("-CreateNew");

    /// <summary>
    /// The Guid is formatted by its default ToString, the 32-digit hyphenated form.
    /// </summary>
    public Task EditExistingAssetAsync(Guid assetId) => StartCustomAssetEditorWithArgumentsAsync($"-Asset {assetId}");

    public Task LaunchBatchImportAsync() => StartCustomAssetEditorWithArgumentsAsync("-BatchImport");

    private Task StartCustomAssetEditorWithArgumentsAsync(string arguments = null)
    {
        using (_stateSync.EnterScope())
        {
            // A second launch while a handle exists throws instead of starting another editor.
            // Only the Exited handler clears the handle.
            if (_processHandle is not null)
            {
                throw new InvalidOperationException("The custom asset editor is already running.");
            }

            // The language always comes first. With no mode arguments the string ends in a
            // trailing space, for example "-Language <name> " for the browser area.
            var startInfo = CreateProcessStartInfo($"-Language {_languagesProvider.ActiveLanguage.Name} {arguments}");
            _processHandle = _processProvider.Start(startInfo);

            if (_processHandle is null)
            {
                throw new Exception("Unable to create process for asset editor");
            }

            // Event raising is enabled before subscribing to Exited. That handler is the only
            // place that clears the handle, resets State and completes the returned task.
            _processHandle.EnableRaisingEvents = true;
            _processHandle.Exited += ProcessHandle_OnExited;

            // The returned task completes when the process exits, not when it starts.
            _taskCompletionSource = new TaskCompletionSource();
            State = CustomAssetEditorState.Running;
            return _taskCompletionSource.Task;
        }
    }

    private System.Diagnostics.ProcessStartInfo CreateProcessStartInfo(string arguments = null)
    {
        // On macOS, --wait-apps keeps open running until the launched application quits, so the
        // exit of the started process follows the editor's exit. --args hands the remaining text
        // to the application.
        if (OperatingSystem.IsMacOS())
        {
            // to open appliction bundle will be use the open command, more info: https://ss64.com/mac/open.html
            return new System.Diagnostics.ProcessStartInfo("open", $"--wait-apps \"{_editorPath}\" --args {arguments}");
        }

        return new System.Diagnostics.ProcessStartInfo(_editorPath, arguments ?? String.Empty);
    }

    private void ProcessHandle_OnExited(object sender, EventArgs e)
    {
        using (_stateSync.EnterScope())
        {
            // Unsubscribing and clearing the handle under the lock lets the next launch pass the
            // running check.
            _processHandle.Exited -= ProcessHandle_OnExited;
            _processHandle = null;

            var completionSource = _taskCompletionSource;
            _taskCompletionSource = null;

            State = CustomAssetEditorState.NotRunning;

            // A new Lazy makes the next read of IsAssetEditorConfigured load the settings again,
            // and the change notification tells bindings to re-read it.
            _isAssetEditorConfigured = new Lazy<bool>(GetIsAssetEditorConfigured);
            RaisePropertyChanged(nameof(IsAssetEditorConfigured));

            // The task is completed only after the handle, state and flag are reset, so awaiting
            // code sees the editor as not running.
            completionSource.SetResult();
        }
    }

    public void ActivateEditorWindow()
    {
        using (_stateSync.EnterScope())
        {
            // Throws when no editor was launched or it has already exited.
            if (State == CustomAssetEditorState.NotRunning)
            {
                throw new InvalidOperationException("Editor is not running.");
            }

            if (OperatingSystem.IsWindows())
            {
                // On Windows, the process's main window is restored if minimized and then brought
                // to the foreground.
                User32.ShowWindow(_processHandle.MainWindowHandle, User32.CmdShow.SW_RESTORE);
                User32.SetForegroundWindow(_processHandle.MainWindowHandle);
            }
            else if (OperatingSystem.IsMacOS())
            {
                // On macOS the started process is the open command, so the editor is found by its
                // bundle identifier instead of through the handle. If no such application is
                // running, the call returns without doing anything.
                var customAssetEditorApplication = RunningApplication.RunningApplicationsWithBundleIdentifier("com.chaos.eltador.customasseteditor")
                    .FirstOrDefault();

                if (customAssetEditorApplication is null)
                {
                    return;
                }

                customAssetEditorApplication.ActivateWithOptions(
                    RunningApplication.ActivationOptions.ActivateAllWindows
                    | RunningApplication.ActivationOptions.ActivateIgnoringOtherApps);
            }
        }
    }

    /// <summary>
    /// Loads the settings from disk on every call. A null or empty result makes
    /// IsAssetEditorConfigured false.
    /// </summary>
    public string GetCustomAssetEditorOutputDirectory()
        => _settingsManager.Load().OutputDirectory;

    /// <summary>
    /// Load, change one field, then save, so stored values such as ProjectDirectory are kept as
    /// loaded.
    /// </summary>
    public void SetCustomAssetEditorOutputDirectory(string outputDirectory)
    {
        var settings = _settingsManager.Load();
        settings.OutputDirectory = outputDirectory;

        _settingsManager.Save(settings);
    }

    public void Close()
    {
        using (_stateSync.EnterScope())
        {
            // The null-conditional call does nothing when no editor is running. State is not
            // changed here; only the Exited handler changes it.
            _processHandle?.Close();
        }
    }
}
