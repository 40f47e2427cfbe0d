/*
 * Runs one video export through the renderer's capture API after checking the license, a running
 * engine, a valid active video path and the main GUI mode. For the export's duration it occupies
 * the exporting capture state and blocks live updates. It turns the renderer's completion callback
 * into an awaited task and maps the cancellation token to StopCapturing. The finally block undoes
 * these steps. Releasing the capture state lets VideoCaptureState replay document closes deferred
 * during the export.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Eltador.BasicTypes;
using Eltador.License;
using Eltador.Localization;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.RendererApi;
using Eltador.ViewModels;
using Eltador.ViewModels.WorldTransfer;
using Eltador.Settings;

namespace Eltador.Views.VideoRecording
{
    public class VideoExporter
    {
        private readonly IEltadorInstance _instance;
        private readonly VideoCaptureState _videoCaptureState;
        private readonly IApplicationState _applicationState;
        private readonly ILicenseLogic _licenseLogic;
        private readonly IProjectSettings _projectSettings;
        private readonly ILiveUpdatesState _liveUpdatesState;
        
        public VideoExporter(IEltadorInstance instance,
                             ILicenseLogic licenseLogic,
                             VideoCaptureState videoCaptureState,
                             IApplicationState applicationState,
                             IProjectSettings projectSettings,
                             ILiveUpdatesState liveUpdatesState)
        {
            _instance = instance;
            _videoCaptureState = videoCaptureState;
            _applicationState = applicationState;
            _licenseLogic = licenseLogic;
            _projectSettings = projectSettings;
            _liveUpdatesState = liveUpdatesState;
        }

        public string LastSaveFolder => _projectSettings.GetLastUsedPath(nameof(VideoExporter));

        public static string GetFileSelectFilter(BitrateMode bitrateMode)
        {
            var imgSequenceFilter = Commands.VideoExport_PngSequence_Name + "|*.png";
            var mp4Filter = Commands.VideoExport_MP4_Name + "|*.mp4";

            // Filters use the "name|pattern" form; every mode except Png yields the MP4 filter.
            return ((bitrateMode != BitrateMode.Png)
                        ? mp4Filter
                        : imgSequenceFilter);
        }

        /// <summary>
        /// Uses local time in invariant culture, so digits and separators do not depend on the
        /// user's locale.
        /// </summary>
        public static string DefaultFilename => $"Eltador_{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture)}";

        /// <summary>
        /// The same checks as ExportVideoAsync plus IsAvailable, returned as a boolean instead of
        /// thrown.
        /// </summary>
        public bool CanExport() => _licenseLogic.IsFeatureVideoAvailable &&
                                   _instance.IsRunning &&
                                   _applicationState.GuiMode == GuiMode.Main &&
                                   _videoCaptureState.IsAvailable &&
                                   (_videoCaptureState.ActiveVideoPath?.IsValid ?? false);

        /// <summary>
        /// Asynchronously export video
        /// </summary>
        public async Task ExportVideoAsync(string fileName, IProgressInfo progressInfo, CancellationToken cancellationToken = default)
        {
            // These checks throw; capture availability is left to TryGetCaptureApi below.
            if (!_licenseLogic.IsFeatureVideoAvailable)
                throw new EltadorLicenseInvalidException(Commands.VideoExport_Title);

            if (!_instance.IsRunning)
                throw new EltadorNotStartedException();

            if (_videoCaptureState.ActiveVideoPath?.IsValid != true)
                throw new InvalidOperationException(string.Format(Commands.Shared_Error_EmptyVideoPath, Commands.VideoExport_Title));

            if (_applicationState.GuiMode != GuiMode.Main)
                throw new InvalidOperationException(string.Format(Commands.Shared_Error_InvalidOperation_Body, Commands.VideoExport_Title));

            try
            {
                // Remembering the folder is optional: an exception from Path.GetDirectoryName or
                // from the settings must not stop the export.
                _projectSettings.SetLastUsedPath(nameof(VideoExporter), Path.GetDirectoryName(fileName));
            }
            catch
            {
                //Empty Catch: Don't care
            }

            // The API scope is disposed when the method returns, after the finally block below has
            // run.
            using var apiScope = _instance.BeginApiScope();

            if (!apiScope.TryGetCaptureApi(out var captureApi))
                throw new EltadorRendererException(EltadorResult.Error, "Could not acquire capture API");

            // Added before the try, so the finally always has a matching removal.
            _liveUpdatesState.AddBlockingReason(LiveUpdateBlockingReason.VideoExport);
            IDisposable? stringScope = null;

            try
            {
                // Start sits inside the try, so Stop in the finally runs even if Start fails.
                _videoCaptureState.Start();
                var tcs = new TaskCompletionSource<string>();
                progressInfo.SetProgress(0, Commands.VideoExport_Progress_Title);

                // Progress from 0 to 1 becomes a whole percent, truncated, so 0.425 gives 42; the
                // current title is kept.
                void UpdateProgress(float progress) => progressInfo.SetProgress((int)(progress * 100), progressInfo.Title);

                void Finished(int code)
                {
                    // If the engine has stopped, the task is canceled without looking at the
                    // result code.
                    if (!_instance.IsRunning)
                    {
                        tcs.SetCanceled();
                        return;
                    }

                    var result = (EltadorResult)code;
                    // Completing on a thread-pool thread keeps the awaiting code's continuation
                    // off the thread that invoked the callback.
                    Task.Run(() =>
                    {

                        switch (result)
                        {
                            case EltadorResult.Success:
                                tcs.SetResult(fileName);
                                break;
                            // A canceled task makes the await throw, so callers see an
                            // OperationCanceledException.
                            case EltadorResult.Cancel:
                                tcs.SetCanceled();
                                break;
                            default:
                                tcs.SetException(new EltadorRendererException(result, "Video rendering failed"));
                                break;
                        }
                    });
                }

                var res = captureApi.StartVideoCapturing(fileName, Finished, UpdateProgress, out stringScope);
                if (res != EltadorResult.Success)
                    throw new EltadorRendererException(res, Commands.VideoExport_Error);

                // Canceling asks the renderer to stop, and the task still completes through
                // Finished; the registration is removed after the await.
                using (cancellationToken.Register(() => captureApi.StopCapturing()))
                    await tcs.Task;
            }
            finally
            {
                // Cleanup runs even when capturing never started, in which case stringScope may
                // still be null.
                stringScope?.Dispose();
                progressInfo.Complete();
                _liveUpdatesState.RemoveBlockingReason(LiveUpdateBlockingReason.VideoExport);
                try
                {
                    _videoCaptureState.Stop();
                }
                catch
                {
                    // Empty catch on dispose. Otherwise, up above exceptions get shadowed with new ones
                }
            }
        }

    }
}
