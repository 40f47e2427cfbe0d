// Stand-in for the native renderer (a program of its own, not rebuilt), registered where the
// renderer's instance would be: it reports the version of this stand-in, starts and stops with its
// window, reports the software device it draws with, and forwards the keys pressed on its surface
// to the key subscribers, the way the renderer reports the keys it takes from its window.
using Eltador.RendererApi;

namespace Eltador.RendererApi.StandIn;

public class EltadorInstance : IEltadorInstance
{
    private readonly KeyboardInputApi _keyboard = new();

    public bool IsRunning { get; private set; }

    public event EventHandler? Started;

    public event EventHandler? Stopped;

    public string GetVersion() => typeof(EltadorInstance).Assembly.GetName().Version!.ToString(3) + " (stand-in)";

    public void Start()
    {
        if (IsRunning)
        {
            return;
        }
        IsRunning = true;
        Started?.Invoke(this, EventArgs.Empty);
    }

    public void Stop()
    {
        if (!IsRunning)
        {
            return;
        }
        IsRunning = false;
        Stopped?.Invoke(this, EventArgs.Empty);
    }

    public IEltadorApiScope BeginApiScope() => new ApiScope(this);

    /// <summary>A key went down or up on the renderer's surface; the subscribers hear it while it runs.</summary>
    public void ForwardKey(KeyScancode key, bool isDown)
    {
        if (IsRunning)
        {
            _keyboard.Raise(key, isDown);
        }
    }

    private sealed class ApiScope(EltadorInstance instance) : IEltadorApiScope
    {
        public IHardwareApi GetHardwareApi() => new HardwareApi(instance);

        public bool TryGetKeyboardInputApi(out IKeyboardInputApi api)
        {
            api = instance._keyboard;
            return instance.IsRunning;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The stand-in draws in software: that is the one device it reports.</summary>
    private sealed class HardwareApi(EltadorInstance instance) : IHardwareApi
    {
        public EltadorResult GetGpuInformation(out GpuInformation[] gpus, out int activeGpuIndex)
        {
            gpus = instance.IsRunning ? [new GpuInformation("Software surface", "Renderer stand-in")] : [];
            activeGpuIndex = 0;
            return instance.IsRunning ? EltadorResult.Success : EltadorResult.NotRunning;
        }
    }
}
