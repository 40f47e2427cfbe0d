// Stand-in for the native renderer (a program of its own, not rebuilt), registered where the
// renderer's instance would be: it reports the version of this stand-in.
using Eltador.RendererApi;

namespace Eltador.RendererApi.StandIn;

public class EltadorInstance : IEltadorInstance
{
    public string GetVersion() => typeof(EltadorInstance).Assembly.GetName().Version!.ToString(3) + " (stand-in)";
}
