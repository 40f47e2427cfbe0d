namespace Eltador.ViewModels.Renderer;

/// <summary>What the renderer's capture (image, video) is doing.</summary>
public enum CaptureStates
{
    Idle,
    Starting,
    SessionStarting,
    Running,
    PreparingCapture,
    ScenePrepared,
    RecordingFramesForCapture,
    VideoPreview,
    VideoExporting,
    StandaloneExporting,
}
