// Stand-in for the renderer's headset state: the stand-in has no headset, so it is never enabled.
using System.ComponentModel;
using Eltador.Hmd;

namespace Eltador.RendererApi.StandIn;

public class HmdState : IHmdState
{
    public bool IsEnabled => false;

    public event PropertyChangedEventHandler? PropertyChanged { add { } remove { } }
}
