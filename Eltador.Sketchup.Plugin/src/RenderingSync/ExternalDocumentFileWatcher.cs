/*
 * Ties one placeholder component definition to one external file on disk and keeps the two in
 * step. Initialize reads the file path stored on the definition and starts a filesystem watcher on
 * that file's directory, filtered to its name. Changed and Deleted events, plus Created on macOS,
 * are routed to UpdateProxyComponent along with the definition. The watched path and the
 * definition are kept as state, so IsWatchingPathOfDefinition can answer duplicate checks from
 * IExternalDocumentFileWatchers, and Uninitialize releases both. When the rewrite fails because
 * the document cannot be loaded, the watcher shuts itself down and removes itself from that
 * registry.
 */
using System;
using System.IO;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Documents;
using Eltador.FileSystem;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.NativeImpl;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.RenderingSync;

/// <summary>
///     Watches an external document file for changes. If any changes are detected, proxy component's data
///     will be updated to synchronize the changes to the external document.
/// </summary>
public partial class ExternalDocumentFileWatcher : IExternalDocumentFileWatcher
{
    private readonly ISerializedExternalDocumentAttributesSerializer _externalDocumentAttributesSerializer;
    private readonly ICustomObjectSerializer _customObjectSerializer;
    private readonly IFileSystemProvider _fileSystemProvider;
    private readonly ICadDispatcher _dispatcher;
    private readonly ILogger _logger;
    private readonly ISketchup _sketchup;
    private readonly CurrentRenderingStateProvider _currentRenderingStateProvider;
    private readonly IExternalDocumentFileWatchers _externalDocumentFileWatchers;
    /// <summary>
    /// Null until Initialize gets past its path checks; Uninitialize dereferences it, so it expects
    /// a prior Initialize that actually created a watcher.
    /// </summary>
    private IFileSystemWatcher? _fileSystemWatcher;
    private IComponentDefinition? _placeholderComponentDefinition;
    /// <summary>
    /// Full path rebuilt from the active watcher's directory and filter; null while not watching,
    /// and compared by IsWatchingPathOfDefinition.
    /// </summary>
    internal string? WatchedFilePath;

    /// <summary>
    ///     Constructor for <see cref="IExternalDocumentFileWatcher" />
    /// </summary>
    /// <param name="externalDocumentAttributesSerializer"><see cref="ISerializedExternalDocumentAttributesSerializer" /></param>
    /// <param name="customObjectSerializer"><see cref="ICustomObjectSerializer" /></param>
    /// <param name="fileSystemProvider"><see cref="IFileSystemProvider" /></param>
    /// <param name="dispatcher"><see cref="ICadDispatcher" /></param>
    /// <param name="logger"><see cref="ILogger" /></param>
    /// <param name="sketchup"><see cref="ISketchup" /></param>
    /// <param name="currentRenderingStateProvider"><see cref="CurrentRenderingStateProvider" /></param>
    /// <param name="externalDocumentFileWatchers"><see cref="IExternalDocumentFileWatchers" /></param>
    public ExternalDocumentFileWatcher(
        ISerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer,
        ICustomObjectSerializer customObjectSerializer, IFileSystemProvider fileSystemProvider,
        ICadDispatcher dispatcher, ILogger logger, ISketchup sketchup,
        CurrentRenderingStateProvider currentRenderingStateProvider,
        IExternalDocumentFileWatchers externalDocumentFileWatchers)
    {
        _externalDocumentAttributesSerializer = externalDocumentAttributesSerializer;
        _customObjectSerializer = customObjectSerializer;
        _fileSystemProvider = fileSystemProvider;
        _dispatcher = dispatcher;
        _logger = logger;
        _sketchup = sketchup;
        _currentRenderingStateProvider = currentRenderingStateProvider;
        _externalDocumentFileWatchers = externalDocumentFileWatchers;
    }

    /// <inheritdoc cref="IExternalDocumentFileWatcher.Initialize" />
    public void Initialize(IComponentDefinition definition)
    {
        // A deleted definition yields a null path, and both Path helpers below return null for it,
        // so the check after them returns without watching anything.
        var watchedFilePath = definition.IsDeleted
            ? null
            : _externalDocumentAttributesSerializer.ReadFrom(definition);
        var watchedDirectory = Path.GetDirectoryName(watchedFilePath);
        var watchedFile = Path.GetFileName(watchedFilePath);

        // Example: "C:\models\chair.skp" gives directory "C:\models" and file "chair.skp"; a bare
        // "chair.skp" gives an empty directory, so no watcher is created and the fields stay
        // unset.
        if (string.IsNullOrEmpty(watchedDirectory) || string.IsNullOrEmpty(watchedFile))
        {
            return;
        }

        _logger.LogDebug($"Activating filesystem watcher for {definition} -> {watchedDirectory} / {watchedFile}");

        _fileSystemWatcher =
            _fileSystemProvider.CreateFileSystemWatcher(watchedDirectory, watchedFile);
        // Covers renames, creations and content writes of the filtered name, so both replacing the
        // file and saving over it raise events.
        _fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName |
                                          NotifyFilters.LastWrite | NotifyFilters.CreationTime;
        // The handlers capture the definition passed in here, not the field, so they keep pointing
        // at it even after Uninitialize clears the field.
        _fileSystemWatcher.Changed += (_, args) => UpdateProxyComponent(definition, args);
        _fileSystemWatcher.Error +=
            (_, args) => _logger.LogDebug($"'Error' Event for watched file \"{_fileSystemWatcher.Path}\": " +
                                          $"{args.GetException()}");
        _fileSystemWatcher.Deleted += (_, args) => UpdateProxyComponent(definition, args);
        // Created is only handled on macOS; on other systems a newly created file reaches
        // UpdateProxyComponent only if it also raises Changed.
        if (OperatingSystem.IsMacOS())
        {
            _fileSystemWatcher.Created += (_, args) => UpdateProxyComponent(definition, args);
        }

        // The fields are set only after activation, so a watcher whose Initialize returned early
        // reports no watched path.
        _fileSystemWatcher.Activate();
        WatchedFilePath = Path.Combine(_fileSystemWatcher.Path, _fileSystemWatcher.Filter);
        _placeholderComponentDefinition = definition;
    }

    /// <inheritdoc cref="IExternalDocumentFileWatcher.Uninitialize" />
    public void Uninitialize()
    {
        _logger.LogDebug($"Deactivating filesystem watcher for {_placeholderComponentDefinition} -> {WatchedFilePath}");

        // Stops events before disposing; clearing WatchedFilePath means this instance no longer
        // matches a real definition path in duplicate checks.
        _fileSystemWatcher!.Deactivate();
        _fileSystemWatcher!.Dispose();
        WatchedFilePath = null;
        _placeholderComponentDefinition = null;
    }

    /// <inheritdoc cref="IExternalDocumentFileWatcher.IsWatchingPathOfDefinition" />
    public bool IsWatchingPathOfDefinition(IComponentDefinition definition)
        => WatchedFilePath == definition.Path;

    /// <remarks>
    ///     Execution of this method must be scheduled on sketchup thread. Please use ScheduleOnMainThread to execute this
    ///     method.
    /// </remarks>
    private void RewriteExternalDocumentDefinition(IComponentDefinition proxyComponentDefinition,
        string externalDocumentFilePath)
    {
        // Runs the rewrite inside a model operation named by the localized undo step, so the whole
        // change appears as one undo entry.
        proxyComponentDefinition.Model.RunOperation(
            SketchUp.Objects_ExternalDocument_UpdateUndoStep_Name, () =>
            {
                try
                {
                    // Only DocumentLoadException is treated as a vanished file; any other
                    // exception from the serializer propagates out of the operation.
                    _customObjectSerializer.RewriteExternalDocumentDefinition(proxyComponentDefinition,
                        new ExternalDocument { Filepath = externalDocumentFilePath });
                }
                catch (DocumentLoadException)
                {
                    OnExternalDocumentDeleted(externalDocumentFilePath);
                }
            });
    }

    /// <remarks>
    ///     Execution of this method must be scheduled on sketchup thread. Please use ScheduleOnMainThread to execute this
    ///     method.
    /// </remarks>
    private void ActivateDocument(string documentPath)
    {
        _logger.LogDebug("Activating document with path: " + documentPath);
        _sketchup.OpenFile(documentPath);
    }

    /// <summary>
    /// Uninitialize must come first, because RemoveFileWatcher only drops the instance from the
    /// registry lists and does not stop it. Once removed, RemoveAllModelFileWatchers will not
    /// deactivate or dispose it a second time.
    /// </summary>
    private void OnExternalDocumentDeleted(string filepath)
    {
        _logger.LogInformation("Tried to load an external document that doesn't exist anymore: " + filepath +
                               ". Proxy Component was not updated and file watcher will be deactivated.");
        Uninitialize();
        _externalDocumentFileWatchers.RemoveFileWatcher(this);
    }
}
