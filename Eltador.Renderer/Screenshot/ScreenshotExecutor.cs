using Eltador.EltadorSettings;
using Eltador.EltadorSettings.Converter;
using Eltador.FileSystem;
using Eltador.Renderer;
using Eltador.RendererApi;
using static Eltador.RendererApi.EltadorAPI;

namespace Eltador.Screenshot;

/// <summary>
/// The size comes from the resolution setting (the renderer's own size for the window sizes); the
/// renderer's "r_screenshotRawHdr" setting adds the raw HDR image beside the PNG.
/// </summary>
public class ScreenshotExecutor(IEltadorInstance instance, ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter,
    IApplicationDirectories directories, IFileSystemProvider fileSystem) : IScreenshotExecutor
{
    public async Task<string> TakeScreenshotToTempFileAsync(EltadorCallbackProcProgress progress, CancellationToken cancellationToken)
    {
        ISettingsData settings = settingsDataProvider.CurrentSettingsData;
        Tuple<uint, uint>? size = SettingsResolutionConverter.ConvertResolution(
            settings.GetValue<Setting.ScreenshotResolution, BasicTypes.ScreenshotResolution>(),
            settings.GetValue<Setting.ScreenshotResolutionX, uint>(),
            settings.GetValue<Setting.ScreenshotResolutionY, uint>());
        bool rawHdr = rendererSettingsSetter.TryGet("r_screenshotRawHdr", out object? value) && value is true;

        string directory = Path.Combine(directories.Temporary, "Screenshots", Guid.NewGuid().ToString("N"));
        fileSystem.CreateDirectory(directory);
        string fileName = Path.Combine(directory, "screenshot.png");

        EltadorResult result = await Task.Run(() =>
        {
            using IEltadorApiScope scope = instance.BeginApiScope();
            if (!instance.IsRunning || !scope.TryGetScreenshotApi(out IScreenshotApi api))
                throw new EltadorNotStartedException();
            return api.TakeScreenshot(fileName, size?.Item1 ?? 0, size?.Item2 ?? 0, rawHdr, p => progress(p));
        }, cancellationToken).ConfigureAwait(false);
        if (result != EltadorResult.Success)
            throw new EltadorRendererException(result, $"The screenshot failed ({result}).");
        return fileName;
    }
}
