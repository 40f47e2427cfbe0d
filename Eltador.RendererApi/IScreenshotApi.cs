namespace Eltador.RendererApi;

/// <summary>
/// The renderer's still capture: renders the view into a PNG (at the given size, or its own size
/// when 0), with the raw HDR image beside it as "name_raw.exr" when asked, reporting progress (0..1).
/// </summary>
public interface IScreenshotApi
{
    EltadorResult TakeScreenshot(string fileName, uint width, uint height, bool rawHdr, Action<float> progress);
}
