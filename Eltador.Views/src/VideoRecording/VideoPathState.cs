/*
 * Tracks a video path's state: loading, clean, modified or reset.
 */
namespace Eltador.Views.VideoRecording
{
    public enum VideoPathState
    {
        Loading,
        Clean,
        Modified,
        Reset,
    }
}
