/*
 * Holds the export dialog's resolution preset, width, height, bitrate mode and frame rate as
 * settings seeded from the stored settings data, with width and height range-checked. When the
 * preset changes, width and height are recomputed and locked unless the preset is Custom.
 * ExportVideoAsync pushes the dialog values to the renderer and delegates the capture to
 * VideoExporter. It always restores the stored values afterwards and reports a finished export to
 * ExportObserver.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Eltador.BasicTypes;
using Eltador.EltadorSettings;
using Eltador.EltadorSettings.Converter;
using Eltador.Renderer;
using Eltador.FileSystem;
using Eltador.Progress;
using Eltador.ViewModels.ClickTracking;
using SkiaSharp;

namespace Eltador.Views.VideoRecording
{
    public class VideoExportViewModel : ObservableObject, ISettingsOwner
    {
        private readonly SettingsDataProvider _settingsDataProvider;
        private readonly RendererSettingsSetter _rendererSettingsSetter;
        private readonly VideoExporter _videoExporter;
        private readonly IFileSystemProvider _fileSystemProvider;

        public const uint ResolutionWarningSize = 4096;
        /// <summary>
        /// Widths and heights from 500 through 8192 inclusive pass validation; the same range is
        /// used for clamping before values reach the renderer.
        /// </summary>
        public const uint ResolutionLimitSize = 8192;
        public const uint ResolutionMinimumSize = 500;

        public ICurrentSingleSetting<ScreenshotResolution> ScreenshotResolution { get; }
        public ICurrentSingleSetting<uint> ScreenshotResolutionX { get; }
        public ICurrentSingleSetting<uint> ScreenshotResolutionY { get; }
        public ICurrentSingleSetting<BitrateMode> RecordBitrateMode { get; }
        public ICurrentSingleSetting<uint> RecordFramesPerSecond { get; }

        /// <summary>
        /// For 1920 by 1080 this is about 1.778; it is re-raised whenever either dimension changes.
        /// </summary>
        public double AspectRatio => (double) ScreenshotResolutionX.ActiveValue / ScreenshotResolutionY.ActiveValue;

        public string LastSaveFolder => _videoExporter.LastSaveFolder;

        /// <summary>
        /// Queued setting triggers run immediately and synchronously.
        /// </summary>
        public void QueueTriggers(Action action) => action();

        public VideoExportViewModel(SettingsDataProvider settingsDataProvider,
                                    RendererSettingsSetter rendererSettingsSetter,
                                    VideoExporter videoExporter,
                                    IFileSystemProvider fileSystemProvider)
        {
            _settingsDataProvider = settingsDataProvider;
            _rendererSettingsSetter = rendererSettingsSetter;
            _videoExporter = videoExporter;
            _fileSystemProvider = fileSystemProvider;

            ScreenshotResolution = BuildStandardSetting<Setting.ScreenshotResolution, ScreenshotResolution>();

            // Each dimension's validator puts its own property name in the error message.
            ScreenshotResolutionX = BuildValidatedSetting<Setting.ScreenshotResolutionX, uint>(value => ValidateResolution(nameof(ScreenshotResolutionX), value));
            ScreenshotResolutionY = BuildValidatedSetting<Setting.ScreenshotResolutionY, uint>(value => ValidateResolution(nameof(ScreenshotResolutionY), value));

            RecordBitrateMode = BuildStandardSetting<Setting.RecordBitrateMode, BitrateMode>();
            RecordFramesPerSecond = BuildStandardSetting<Setting.RecordFramesPerSecond, uint>();
            
            ScreenshotResolution.PropertyChanged += (_, _) => OnScreenshotResolutionChanged();
            ScreenshotResolutionX.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(AspectRatio));
            ScreenshotResolutionY.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(AspectRatio));

            // Applies the initial dimensions and lock state once, before any preset change
            // happens.
            OnScreenshotResolutionChanged();
        }

        /// <summary>
        /// Re-validate an individual width/height
        /// </summary>
        private static ValidationResult ValidateResolution(string paramName, uint value)
        {            
            // Both bounds are inclusive: 499 and 8193 fail, while 500 and 8192 pass.
            if (value is < ResolutionMinimumSize or  > ResolutionLimitSize)
            {
                return new ValidationResult(false, $"{paramName} must be between {ResolutionMinimumSize} and {ResolutionLimitSize}. Current value: {value}.");
            }

            return ValidationResult.ValidResult;
        }

        private ICurrentSingleSetting<TValue> BuildValidatedSetting<TSetting, TValue>(Func<TValue, ValidationResult> validate)
            where TSetting : ISingleValueObject<TValue>, new()
        {
            // Wraps a standard setting so that new values go through validate.
            return new ValidatedCurrentSingleSetting<TValue>(BuildStandardSetting<TSetting, TValue>(), validate);
        }

        private ICurrentSingleSetting<TValue> BuildStandardSetting<TSetting, TValue>()
            where TSetting : ISingleValueObject<TValue>, new()
        {
            // The initial value comes from the stored settings data for TSetting, and this view
            // model is passed as the owner.
            var standardSetting = new StandardSetting<TValue>(this, _settingsDataProvider.CurrentSettingsData.GetValue<TSetting, TValue>());
            standardSetting.SetToDefault();

            return standardSetting;
        }

        public async Task ExportVideoAsync(string fileName, IProgressInfo progressInfo, CancellationToken token = default)
        {
            // The renderer captures with the dialog's active values, which may differ from the
            // stored ones.
            PushSettingsToRenderer();

            long fileSize = 0;
            SKSizeI resolution = default;
            uint fps = 0;

            try
            {
                // If the export throws or is canceled, the exception propagates after the finally
                // block, so the tracking below runs only after a successful export.
                await _videoExporter.ExportVideoAsync(fileName, progressInfo, token);

                try
                {
                    // Tracking data is best effort: if the file cannot be read, size, resolution
                    // and fps stay at zero or default.
                    var file = _fileSystemProvider.GetFileInfo(fileName);

                    fileSize = file.Length;
                    resolution = new SKSizeI((int) ScreenshotResolutionX.ActiveValue, (int) ScreenshotResolutionY.ActiveValue);
                    fps = RecordFramesPerSecond.ActiveValue;
                }
                catch
                {
                    // user experience tracking error solution: skip it silently
                }
            }
            finally
            {
                // The stored settings go back to the renderer even when the export fails.
                ResetRenderer();
            }

            // user experience tracking
            ExportObserver.OnExportComplete(new VideoExportUserAction(
                fileSize,
                resolution,
                _settingsDataProvider.CurrentSettingsData.GetSetting<Setting.RenderQuality>().Value.Value,
                RecordBitrateMode.ActiveValue,
                fps));
        }

            
        private void OnScreenshotResolutionChanged()
        {
            // Converts the preset and the serialized custom width and height into concrete
            // dimensions; a null result yields 0 for both.
            var value = SettingsResolutionConverter.ConvertResolution(ScreenshotResolution.ActiveValue,
                                                                ScreenshotResolutionX.SerializedValue,
                                                                ScreenshotResolutionY.SerializedValue);

            // Do not change the order!
            ScreenshotResolutionX.SetLockedState(ScreenshotResolution.SerializedValue != global::Eltador.BasicTypes.ScreenshotResolution.Custom, value?.Item1 ?? 0); 
            // Both dimensions are locked for every preset except Custom, and take the converted
            // values.
            ScreenshotResolutionY.SetLockedState(ScreenshotResolution.SerializedValue != global::Eltador.BasicTypes.ScreenshotResolution.Custom, value?.Item2 ?? 0);
        }

        public void PushSettingsToRenderer()
        {
            // Sends the dialog's active values, which need not be saved yet.
            PushSettings(RecordBitrateMode.ActiveValue,
                RecordFramesPerSecond.ActiveValue,
                ScreenshotResolution.ActiveValue,
                ScreenshotResolutionX.ActiveValue,
                ScreenshotResolutionY.ActiveValue);
        }

        public void ResetRenderer()
        {
            // Reads the stored values rather than the dialog's, undoing PushSettingsToRenderer.
            var currentSettingsData = _settingsDataProvider.CurrentSettingsData;

            PushSettings(currentSettingsData.GetValue<Setting.RecordBitrateMode, BitrateMode>(),
                currentSettingsData.GetValue<Setting.RecordFramesPerSecond, uint>(),
                currentSettingsData.GetValue<Setting.ScreenshotResolution, ScreenshotResolution>(),
                currentSettingsData.GetValue<Setting.ScreenshotResolutionX, uint>(),
                currentSettingsData.GetValue<Setting.ScreenshotResolutionY, uint>());
        }

        private void PushSettings(BitrateMode bitrateMode, uint fps, ScreenshotResolution resolution, uint x, uint y)
        {
            //The renderer only supports a range from 500 to 8192.
            x = Math.Clamp(x, ResolutionMinimumSize, ResolutionLimitSize);
            // For example, 10000 becomes 8192 and 300 becomes 500; y is thus at least 500, so the
            // ratio below never divides by zero.
            y = Math.Clamp(y, ResolutionMinimumSize, ResolutionLimitSize);

            _rendererSettingsSetter.Set("rec_bitrateMode", bitrateMode);
            _rendererSettingsSetter.Set("rec_fps", fps);
            // Original-resolution capture is on only for the Current preset.
            _rendererSettingsSetter.Set("r_captureOriginalRes", resolution == global::Eltador.BasicTypes.ScreenshotResolution.Current);
            
            // The converter gets the clamped size and its ratio, e.g. 1.777… for 1920 by 1080. The
            // result is sent as width and height separated by a space, and r_captureResolution is
            // left untouched when the converter returns null.
            var res = SettingsResolutionConverter.ConvertResolution(resolution, x, y, x / (double)y);
            if (res != null)
            {
                _rendererSettingsSetter.Set("r_captureResolution", $"{res.Item1} {res.Item2}");
            }
        }
    }
}
