/*
 * Builds the extension's toolbar and an "Extensions" submenu that carry the same commands, plus
 * one context-menu entry. Each command is described by a CommandDefinition whose delegates run
 * lazily: execute actions forward to the injected feature objects' request methods, while enabled
 * and checked delegates read the shared CurrentRenderingStateProvider each time the host validates
 * a command. The live-update and camera-sync toggles write a new rendering state record back to
 * that provider. CreateToolbar is the entry point, and each call asks the factory for another
 * toolbar and submenu and adds every command again.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Eltador.Async;
using Eltador.Cad.RenderingSync;
using Eltador.IO;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.Assets;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.UI;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.UserInterface;

public class SketchupUiDefinition
{
    private readonly IUiFactory _factory;
    private readonly ISpecialPaths _specialPaths;
    private readonly ILogger _logger;
    private readonly SketchupRenderingSync _renderingSync;
    private readonly SketchupAssets _assets;
    private readonly SketchupMaterials _materials;
    private readonly SketchupUploadManagement _uploadManagement;
    private readonly SketchupSettings _settings;
    private readonly SketchupFeedbackDialog _feedbackDialog;
    private readonly SketchupAboutDialog _aboutDialog;
    private readonly SketchupLicense _license;
    private readonly SketchupCustomObjects _customObjects;
    private readonly CurrentRenderingStateProvider _renderingStateProvider;
    private readonly ICadDispatcher _dispatcher;
    private readonly ISketchup _sketchup;

    private readonly ISketchupDocuments _sketchupDocuments;
    private readonly ISynchronizedEventQueue _eventQueue;
    /// <summary>
    /// When true, the validation handler disables every command, whatever its own IsEnabledFunc
    /// returns.
    /// </summary>
    private bool _hasCrashed;

    private static bool IsMacOS => OperatingSystem.IsMacOS();

    private static bool IsWindows => OperatingSystem.IsWindows();

    public SketchupUiDefinition(IUiFactory factory, ISpecialPaths specialPaths, SketchupRenderingSync renderingSync,
        SketchupAssets assets, SketchupMaterials materials, SketchupUploadManagement uploadManagement,
        SketchupSettings settings, SketchupFeedbackDialog feedbackDialog, SketchupAboutDialog aboutDialog, SketchupLicense license,
        SketchupCustomObjects customObjects, CurrentRenderingStateProvider renderingStateProvider, ICadDispatcher dispatcher, ISketchup sketchup,
        ISketchupDocuments sketchupDocuments, ISynchronizedEventQueue eventQueue, ILogger logger)
    {
        _factory = factory;
        _specialPaths = specialPaths;
        _logger = logger;
        _renderingSync = renderingSync;
        _assets = assets;
        _materials = materials;
        _uploadManagement = uploadManagement;
        _settings = settings;
        _feedbackDialog = feedbackDialog;
        _aboutDialog = aboutDialog;
        _license = license;
        _customObjects = customObjects;
        _renderingStateProvider = renderingStateProvider;
        _dispatcher = dispatcher;
        _sketchup = sketchup;

        _sketchupDocuments = sketchupDocuments;
        _eventQueue = eventQueue;
    }

    /// <summary>
    /// Creates the toolbar and submenu and fills both in one pass. On macOS, Restore is called on
    /// the toolbar only after every item has been added.
    /// </summary>
    public void CreateToolbar()
    {
        var toolbar = CreateEmptyToolbar("Eltador");
        var menu = CreateEmptyMenu();
        AddCommands(toolbar, menu);

        if (IsMacOS)
        {
            toolbar.Restore();
        }
    }

    internal IToolbar CreateEmptyToolbar(string name)
    {
        return _factory.CreateToolbar(name);
    }

    /// <summary>
    /// The submenu hangs under the host's "Extensions" menu, so every menu command appears there
    /// rather than in a top-level menu.
    /// </summary>
    internal IMenu CreateEmptyMenu()
    {
        return _factory.GetMenu("Extensions").AddSubmenu("Eltador");
    }

    private void AddCommands(IToolbar toolbar, IMenu menu)
    {
        // This is checked when a command executes, not when it is built, so the result follows
        // whichever document is active at the click.
        bool HasOpenDocument() => _sketchupDocuments.ActiveDocument is not null;

        // Start is disabled while the live link is the export target. The live-link command below
        // is disabled while Eltador is the target, so once either is running the UI offers only
        // that one.
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.Start_Title,
            HelpText = Commands.Start_HelpText,
            IconName = IconFilename.EltadorStart.LightModeFilename,
            DisabledStatusBarTextFunc = () => Commands.Eltador_EnvisionLiveLinkRunning_Disabled_HelpText,
            IsEnabledFunc = () => _renderingStateProvider.CurrentState.ExportTarget != ExportTarget.EnvisionLiveLink,
            ExecuteAction = () =>
            {
                // Without an open document, no renderer start is requested: the user sees a
                // message box and the action completes immediately.
                if (HasOpenDocument()) return _renderingSync.RequestStartRendererAsync();
                _factory.CreateMessagebox(Commands.RequireOpenDocument);
                return Task.CompletedTask;
            },
        });

        // The live-link command exists only on Windows. That is why the help texts below name both
        // targets on Windows and only Eltador elsewhere.
        if (IsWindows)
        {
            AddCommand(toolbar, menu, new CommandDefinition
            {
                Title = Commands.EnvisionLiveLink_Start_Title,
                HelpText = Commands.EnvisionLiveLink_Start_HelpText,
                IconName = IconFilename.EnvisionLiveLinkStart.LightModeFilename,
                DisabledStatusBarTextFunc = () => Commands.EnvisionLiveLink_EltadorRunning_Disabled_HelpText,
                IsEnabledFunc = () => _renderingStateProvider.CurrentState.ExportTarget != ExportTarget.Eltador,
                ExecuteAction = () =>
                {
                    if (HasOpenDocument()) return _renderingSync.RequestStartEnvisionLiveLinkAsync();
                    _factory.CreateMessagebox(Commands.RequireOpenDocument);
                    return Task.CompletedTask;
                },
            });
        }

        // The same format string is filled either with the placeholder naming both targets or with
        // the single name, matching whether the live-link command exists.
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.LiveUpdates_Title,
            HelpText = IsWindows ? string.Format(Commands.LiveUpdates_Enable_HelpText, Commands.ExportTarget_OrStringPlaceholder) : string.Format(Commands.LiveUpdates_Enable_HelpText, "Eltador"),
            IconName = IconFilename.LiveUpdates.LightModeFilename,
            ExecuteAction = () =>
            {
                // The previous state is captured first because the setter below replaces
                // CurrentState and raises CurrentStateChanged before the viewport is told.
                // Example: if AreLiveUpdatesRequested was false, the new record holds true and the
                // viewport receives true. The with expression copies all other members unchanged.
                var previousState = _renderingStateProvider.CurrentState;
                _renderingStateProvider.CurrentState = previousState with { AreLiveUpdatesRequested = !previousState.AreLiveUpdatesRequested };
                // The null-conditional skips the viewport call when there is no live viewport,
                // leaving only the state flag flipped.
                previousState.LiveViewport?.SetAreLiveUpdatesRequested(_eventQueue, _renderingStateProvider.CurrentState.AreLiveUpdatesRequested);
                return Task.CompletedTask;
            },
            IsCheckedFunc = () => _renderingStateProvider.CurrentState.AreLiveUpdatesRequested,
        });

        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.CameraSync_Title,
            HelpText = IsWindows ? string.Format(Commands.CameraSync_Enable_HelpText, Constants.Sketchup.BrandName, Commands.ExportTarget_OrStringPlaceholder) : string.Format(Commands.CameraSync_Enable_HelpText, Constants.Sketchup.BrandName, "Eltador"),
            IconName = IconFilename.CameraSync.LightModeFilename,
            ExecuteAction = () =>
            {
                // Camera sync only flips the flag in the shared state. Any reaction happens
                // through CurrentStateChanged subscribers.
                var previousState = _renderingStateProvider.CurrentState;
                _renderingStateProvider.CurrentState = previousState with { IsCameraSyncEnabled = !previousState.IsCameraSyncEnabled };
                return Task.CompletedTask;
            },
            IsCheckedFunc = () => _renderingStateProvider.CurrentState.IsCameraSyncEnabled,
        });

        // macOS only. Opening the document panel needs both an open document and a running
        // renderer; otherwise a single message box explains both requirements.
        if (IsMacOS)
        {
            AddCommand(toolbar, menu, new CommandDefinition
            {
                Title = Commands.ActiveDocument_Title,
                HelpText = Commands.ActiveDocument_HelpText,
                IconName = IconFilename.ActiveDocument.LightModeFilename,
                ExecuteAction = () =>
                {
                    if (HasOpenDocument() && _renderingStateProvider.CurrentState.IsRunning) return _renderingSync.RequestOpenDocumentPanelAsync();
                    _factory.CreateMessagebox(Commands.ActiveDocument_RequireOpenDocumentAndRenderer);
                    return Task.CompletedTask;
                },
            });
        }

        // Separators are added to the toolbar and the menu in pairs, so both show the same
        // grouping.
        toolbar.AddSeparator();
        menu.AddSeparator();

        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = SketchUp.Objects_Title,
            HelpText = SketchUp.Objects_HelpText,
            IconName = IconFilename.EltadorObjects.LightModeFilename,
            ExecuteAction = _customObjects.RequestOpenCustomObjectsDialogAsync
        });
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.AssetLibrary_Title,
            HelpText = string.Format(Commands.AssetLibrary_HelpText, Constants.Sketchup.BrandName),
            IconName = IconFilename.AssetLibrary.LightModeFilename,
            ExecuteAction = _assets.RequestOpenAssetLibraryAsync
        });
        // The material library request is started through Task.Run, so it runs on a thread-pool
        // thread rather than the one raising Executed. The about dialog and user area below do the
        // same; the other requests run directly.
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.MaterialLibrary_Title,
            HelpText = string.Format(Commands.MaterialLibrary_HelpText, Constants.Sketchup.BrandName),
            IconName = IconFilename.MaterialLibrary.LightModeFilename,
            ExecuteAction = () => Task.Run(_materials.RequestOpenMaterialLibraryAsync)
        });
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.MaterialEditor_Title,
            HelpText = Commands.MaterialEditor_HelpText,
            IconName = IconFilename.MaterialEditor.LightModeFilename,
            ExecuteAction = _materials.RequestOpenMaterialEditorAsync
        });
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.UploadManagement_Title,
            HelpText = Commands.UploadManagement_HelpText,
            IconName = IconFilename.UploadManagement.LightModeFilename,
            ExecuteAction = _uploadManagement.RequestOpenUploadManagementDialogAsync
        });

        toolbar.AddSeparator();
        menu.AddSeparator();

        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.GeneralSettings_Title,
            HelpText = Commands.GeneralSettings_HelpText,
            IconName = IconFilename.Settings.LightModeFilename,
            ExecuteAction = _settings.RequestOpenGeneralSettingsDialogAsync
        });

        toolbar.AddSeparator();
        menu.AddSeparator();

        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Feedback.Feedback_Title,
            HelpText = Commands.Feedback_HelpText,
            IconName = IconFilename.Feedback.LightModeFilename,
            ExecuteAction = _feedbackDialog.RequestOpenFeedbackDialogAsync
        });
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.About_Title,
            HelpText = Commands.About_HelpText,
            IconName = IconFilename.About.LightModeFilename,
            ExecuteAction = () => Task.Run(_aboutDialog.RequestOpenAboutDialogAsync)
        });
        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.BuyEltador_Title,
            HelpText = Commands.BuyEltador_HelpText,
            IconName = IconFilename.Shop.LightModeFilename,
            ExecuteAction = _license.RequestOpenEltadorStoreAsync
        });

        toolbar.AddSeparator();
        menu.AddSeparator();

        AddCommand(toolbar, menu, new CommandDefinition
        {
            Title = Commands.UserArea_Title,
            HelpText = Commands.UserArea_HelpText,
            IconName = IconFilename.UserArea.LightModeFilename,
            ExecuteAction = () => Task.Run(_license.RequestOpenUserAreaAsync)
        });

        // Registered once, after the toolbar and menu commands, and independent of both.
        AddExternalDocumentContextMenuOption();
    }

    private void AddExternalDocumentContextMenuOption()
    {
        // One command object is created here and reused every time the context menu is built.
        var saveAsExternalDocumentCommand = _factory.CreateCommand(SketchUp.Commands_ExternalDocument_Title);
        saveAsExternalDocumentCommand.Executed += async (_, _) => await ExecuteReportingCrashAsync(_customObjects.RequestOpenSaveCommonObjectsAsExternalDocumentDialog);
        // The handler runs on every context-menu build. It adds the entry only when exactly one
        // object is selected, that object is an IComponentInstance, and its definition is not
        // already an external document. Any other selection leaves the menu unchanged.
        _factory.AddContextMenuHandler(contextMenu =>
        {
            var selection = _sketchup.ActiveModel.Selection;
            if (!selection.IsSingleObject) return;
            if (selection.First is not IComponentInstance componentInstance) return;
            if (_customObjects.IsExternalDocument(componentInstance.Definition)) return;

            contextMenu.AddItem(saveAsExternalDocumentCommand);
        });
    }

    /// <summary>
    /// The same ICommand is added to both the toolbar and the menu, so both entries share execution
    /// and validation.
    /// </summary>
    private void AddCommand(IToolbar toolbar, IMenu menu, CommandDefinition command)
    {
        var cmd = CreateUiCommand(command);
        toolbar.AddItem(cmd);
        menu.AddItem(cmd);
    }

    private ICommand CreateUiCommand(CommandDefinition command)
    {
        // On macOS the icon name is used as given; elsewhere its extension is swapped for .svg, so
        // "start.pdf" becomes "start.svg". Both icon sizes point at that same file in the
        // resources directory.
        var iconName = IsMacOS ? command.IconName : Path.GetFileNameWithoutExtension(command.IconName) + ".svg";
        var cmd = _factory.CreateCommand(command.Title);
        cmd.SmallIconPath = Path.Combine(_specialPaths.ResourcesDirectory, iconName);
        cmd.LargeIconPath = Path.Combine(_specialPaths.ResourcesDirectory, iconName);
        cmd.ToolTip = command.Title;
        cmd.StatusBarText = command.HelpText;
        // A null ExecuteAction makes the click do nothing.
        cmd.Executed += async (_, _) => await ExecuteReportingCrashAsync(command.ExecuteAction);
        // Recomputes enabled, checked and status-bar text on every validation query, so state
        // changes show without re-registering commands. A disabled command gets its disabled text;
        // an enabled one goes back to HelpText.
        cmd.SetValidationProc += (_, args) =>
        {
            var isEnabled = !_hasCrashed && command.IsEnabled;
            args.IsEnabled = isEnabled;
            args.IsChecked = command.IsChecked;
            cmd.StatusBarText = isEnabled ? command.HelpText : command.DisabledStatusBarText;
        };
        return cmd;
    }

    /// <summary>
    /// The computed properties call their delegates on each read, so no result is cached between
    /// validations.
    /// </summary>
    private class CommandDefinition
    {
        public string Title { get; init; }
        public string HelpText { get; init; }
        /// <summary>
        /// The default delegate returns null, so a command without its own disabled text falls back
        /// to HelpText.
        /// </summary>
        public string DisabledStatusBarText => DisabledStatusBarTextFunc() ?? HelpText;
        public Func<string> DisabledStatusBarTextFunc { get; init; } = () => null;
        public string IconName { get; init; }
        public bool IsEnabled => IsEnabledFunc();
        /// <summary>
        /// By default a command is always enabled and never checked unless a delegate is supplied.
        /// </summary>
        public Func<bool> IsEnabledFunc { get; init; } = () => true;
        public bool IsChecked => IsCheckedFunc();
        public Func<bool> IsCheckedFunc { get; init; } = () => false;
        public Func<Task> ExecuteAction { get; init; }
    }

    /// <summary>
    /// Runs a command's request; a failed request greys out the commands and shows the crash message.
    /// </summary>
    private async Task ExecuteReportingCrashAsync(Func<Task>? action)
    {
        try
        {
            await (action?.Invoke() ?? Task.CompletedTask);
        }
        catch (Exception)
        {
            _hasCrashed = true;
            ShowProcessCrashedMessageBox();
        }
    }

    /// <summary>
    /// Formats the error-report body with the brand name and shows it below the startup-error title
    /// in one message box.
    /// </summary>
    private void ShowProcessCrashedMessageBox()
    {
        var body = string.Format(Feedback.ErrorReport_Defaults_Body, Constants.Sketchup.BrandName);
        _factory.CreateMessagebox($"{Feedback.StartupError_Feedback_Title} \n{body}");
    }
}
