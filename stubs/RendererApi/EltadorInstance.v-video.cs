// Stand-in for the native renderer (see EltadorInstance.cs): its capture API.
namespace Eltador.RendererApi.StandIn;

public partial class EltadorInstance
{
    /// <summary>The capture the scopes hand out; its frame rate and path length stand for the renderer's video settings.</summary>
    public CaptureApi Capture { get; } = new();

    private sealed partial class ApiScope
    {
        public bool TryGetCaptureApi(out ICaptureApi api)
        {
            api = instance.Capture;
            return instance.IsRunning;
        }
    }
}
