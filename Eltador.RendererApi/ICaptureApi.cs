namespace Eltador.RendererApi;

/// <summary>
/// The renderer's capture: records the active video path into a file (MP4, or a PNG sequence
/// when the bitrate mode is Png), reporting progress (0..1) and the result code when finished.
/// </summary>
public partial interface ICaptureApi
{
    /// <summary>The returned scope keeps the file name alive until capturing ends.</summary>
    EltadorResult StartVideoCapturing(string fileName, Action<int> finished, Action<float> progress, out IDisposable scope);

    EltadorResult StopCapturing();
}
