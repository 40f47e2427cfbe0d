using System;
using System.IO;
using Eltador.Cad.Documents;
using Eltador.FileSystem;
using Eltador.Localization;
using Eltador.ViewModels;

namespace Eltador.Views.VideoRecording;

/// <summary>
/// Service-class providing the (robust) loading and saving of video path-files. 
/// </summary>
public sealed class VideoPathFileManager
{
    private readonly VideoCaptureState _videoCaptureState;
    private readonly IFileSystemProvider _fileSystemProvider;
    private readonly IProjectSettings _projectSettings;
    private readonly IApplicationState _applicationState;

    /// <summary>
    /// Loading is allowed only when capture is available and the application is in visualization
    /// mode.
    /// </summary>
    public bool CanLoadPath =>
        _videoCaptureState.IsAvailable && _applicationState.GuiMode == GuiMode.Visualization;

    /// <summary>
    /// Without a stored path, a bare default file name is suggested instead.
    /// </summary>
    public string? LastUsedFilePath => _projectSettings.GetLastUsedPath(nameof(VideoPathFileManager)) ??
                                       "Eltador_VideoPath.xml";

    public VideoPathFileManager(
        VideoCaptureState videoCaptureState,
        IFileSystemProvider fileSystemProvider,
        IProjectSettings projectSettings,
        IApplicationState applicationState)
    {
        _videoCaptureState = videoCaptureState;
        _fileSystemProvider = fileSystemProvider;
        _projectSettings = projectSettings;
        _applicationState = applicationState;
    }

    /// <summary>
    /// Saves a camera path (i.e. OptusCam video path) to the specified file.
    /// </summary>
    /// <param name="document">The document from which to take the camera path.</param>
    /// <param name="videoPathFilename">Path of the file to load.</param>
    /// <exception cref="InvalidOperationException">
    /// Thrown when there is no camera path assigned to the active scene.</exception>
    public void SavePath(ICadDocument? document, string videoPathFilename)
    {
        // Saving needs both a document and a path recorded for it; either one missing is reported
        // as no path.
        if (document is null || !_videoCaptureState.VideoPaths.TryGetValue(document, out var videoPath))
        {
            throw new InvalidOperationException(Commands.VideoSavePath_Error_NoPath_Body);
        }

        // The last used path is stored before writing, so it is kept even if the write throws.
        _projectSettings.SetLastUsedPath(nameof(VideoPathFileManager), videoPathFilename);
        _fileSystemProvider.WriteAllBytes(videoPathFilename, videoPath.Data);
        // Marking the path clean stops the unsaved-changes prompt until it is changed again.
        videoPath.State = VideoPathState.Clean;
    }

    /// <summary>
    /// Loads a camera path (i.e. OptusCam video path) from the specified file. 
    /// </summary>
    /// <param name="targetDocument">The document to assign the path to.</param>
    /// <param name="videoPathFilename">Path of the file to load.</param>
    /// <exception cref="InvalidOperationException">
    /// Thrown when Video recording is not available in current GUI mode or when
    /// the service reports a failure while loading the path.</exception>
    public void LoadPath(ICadDocument? targetDocument, string videoPathFilename)
    {
        if (!CanLoadPath)
        {
            throw new InvalidOperationException(
                string.Format(Commands.Shared_Error_InvalidOperation_Body, Commands.VideoLoadPath_Title));
        }

        // An empty file name is treated as a cancelled choice and ignored, after the mode check.
        if (string.IsNullOrEmpty(videoPathFilename))
        {
            return;
        }

        _projectSettings.SetLastUsedPath(nameof(VideoPathFileManager), videoPathFilename);

        // Read errors from the file system pass through unwrapped; only failures while parsing the
        // path data get the invalid-path message.
        var pathData = _fileSystemProvider.ReadAllBytes(videoPathFilename);
        try
        {
            _videoCaptureState.LoadVideoPath(targetDocument, pathData);
        }
        catch (Exception ex)
        {
            // Only the file name goes into the message, and the original exception is kept as the
            // inner exception.
            throw new InvalidOperationException(
                string.Format(Commands.VideoLoadPath_Error_InvalidPath, Path.GetFileName(videoPathFilename)), ex);
        }
    }
}
