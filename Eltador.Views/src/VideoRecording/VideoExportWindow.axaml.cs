/*
 * Lets the user pick an output file and runs the view model's video export, showing progress in
 * the renderer overlay while this dialog is hidden and minimized. The window resolves its
 * collaborators from the application container and binds to the export view model. A failed export
 * makes the dialog visible again and ends the progress info, then passes the error to outer
 * handlers. Those handlers map license and renderer error codes to localized messages before
 * logging. Cancellation just closes the window.
 */
using System;
using Avalonia.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.ExtensionMethods;
using Eltador.License;
using Eltador.Localization;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.RendererApi;
using Eltador.ViewModels;
using JetBrains.Annotations;

namespace Eltador.Views.VideoRecording;

/// <summary>
/// This window provides the UI for recording and exporting videos with the settings in
/// <see cref="VideoExportViewModel"/>.
/// 
/// PRE: Before opening this window, the user has already
/// - recorded a video path
/// - reviewed and confirmed the path in the <c>VideoPlaybackWindow</c>
/// </summary>
public partial class VideoExportWindow : DialogWindow
{
    private readonly Func<IProgressInfo> _progressInfoFactory;
    private readonly IRendererProgressOverlay _rendererProgressOverlay;
    private readonly VideoExportViewModel _videoExportViewModel;
    private readonly ILogger _logger;

    public VideoExportWindow()
    {
        AvaloniaContext.Current.Resolve(out _progressInfoFactory);
        AvaloniaContext.Current.Resolve(out _logger);
        AvaloniaContext.Current.Resolve(out _rendererProgressOverlay);
        AvaloniaContext.Current.Resolve(out _videoExportViewModel);

        DataContext = _videoExportViewModel;

        InitializeComponent();
    }

    /// <summary>
    /// Frame rates offered for recording; the expression body builds a new collection on every
    /// read.
    /// </summary>
    public static IEnumerable<uint> RecordFramesPerSecondValues
        => [24, 25, 30, 60, 120];

    private void Close_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        Close();
    }

    private async void ExportVideo(object sender, RoutedEventArgs e)
    {
        string? filePath = (await StorageProvider.SaveFilePickerAsync(new()
        {
            SuggestedStartLocation = await StorageProvider.TryGetFolderFromPathAsync(_videoExportViewModel.LastSaveFolder),
            SuggestedFileName = VideoExporter.DefaultFilename,
            FileTypeChoices = VideoExporter.GetFileSelectFilter(
                _videoExportViewModel.RecordBitrateMode.ActiveValue).GetFilePickerTypesList(),
            Title = Commands.VideoExport_Save_Title,
        }))?.TryGetLocalPath();
        // A null result, from a cancelled picker or a file with no local path, ends the handler
        // before any progress info is created.
        if (filePath is null)
        {
            return;
        }

        // Shared with the progress info so that cancelling there stops the export; the finally
        // block disposes it on every outcome.
        var cts = new CancellationTokenSource();
        try
        {
            var progressInfo = _progressInfoFactory();
            progressInfo.SetCancellationTokenSource(cts);
            try
            {
                // The task starts while the dialog is still visible; only a task that has already
                // faulted is awaited here, so its exception reaches the handlers before the window
                // is hidden.
                var exportVideoTask = _videoExportViewModel.ExportVideoAsync(filePath, progressInfo, cts.Token);
                if (exportVideoTask.IsFaulted)
                {
                    // as soon as there is a fatal error, the catch handling needs to run, because the recording is not even
                    // configured correctly yet
                    await exportVideoTask;
                }

                // From here on, progress shows in the renderer overlay and the dialog stays hidden
                // and minimized until the task ends.
                _rendererProgressOverlay.ShowProgress(progressInfo);

                Hide(); // close the export settings window

                WindowState = WindowState.Minimized;
                await exportVideoTask;
                Close();
            }
            catch (OperationCanceledException)
            {
                // Cancellation closes the window without showing any message.
                Close();
            }
            catch
            {
                // Any other failure restores the dialog and ends the progress info, then rethrows
                // to the handlers below.
                Show();

                progressInfo.Complete();

                throw;
            }
        }
        catch (EltadorLicenseInvalidException licenseEx)
        {
            await ShowErrorMessageAsync(licenseEx, string.Format(Commands.Shared_Unlicensed_Body, Commands.VideoExport_Title));
        }
        catch (EltadorRendererException ex)
        {
            // Renderer errors are mapped by code: InvalidParameter and InvalidOperation get
            // specific texts, and any other code gets the generic export error.
            switch (ex.ErrorCode)
            {
                case EltadorResult.InvalidParameter:
                    await ShowErrorMessageAsync(ex, Commands.VideoExport_InvalidParameterError);
                    break;
                case EltadorResult.InvalidOperation:
                    await ShowErrorMessageAsync(ex, string.Format(Commands.Shared_Error_InvalidOperation_Body, Commands.VideoExport_Title));
                    break;
                default:
                    await ShowErrorMessageAsync(ex, Commands.VideoExport_Error);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any other exception shows its own message text.
            await ShowErrorMessageAsync(ex, ex.Message);
        }
        finally
        {
            cts.Dispose();
        }
    }

    private async Task ShowErrorMessageAsync([UsedImplicitly(ImplicitUseTargetFlags.WithMembers)] Exception ex, string message)
    {
        // The message box is awaited first, so the exception is logged only after the user
        // dismisses it.
        _ = await MessageBox.ShowAsync(this, Commands.VideoExport_Title, message,
            footerBuilder:
            b => b.WithOkButton());

        _logger.LogException(ex);
    }
}
