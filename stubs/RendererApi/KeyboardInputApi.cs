// Stand-in for the renderer's keyboard input API: the subscriptions per key, called when the
// renderer's surface forwards a key.
using Eltador.RendererApi;

namespace Eltador.RendererApi.StandIn;

internal sealed class KeyboardInputApi : IKeyboardInputApi
{
    private readonly List<(KeyScancode Key, bool IsDown, Action<KeyScancode> Callback)> _subscriptions = [];

    public void SubscribeToKeyDownEvent(KeyScancode key, Action<KeyScancode> callback, out IDisposable subscription) =>
        subscription = Add((key, true, callback));

    public void SubscribeToKeyUpEvent(KeyScancode key, Action<KeyScancode> callback, out IDisposable subscription) =>
        subscription = Add((key, false, callback));

    /// <summary>The stand-in is driven by keyboard and mouse only, so the device never changes.</summary>
    public void SubscribeToInputDeviceChangedEvent(Action<EltadorInputDevice> callback, ref IDisposable? subscription) =>
        subscription = new Unsubscriber(() => { });

    public void GetInputDevice(ref EltadorInputDevice device) => device = EltadorInputDevice.KeyboardAndMouse;

    public void Raise(KeyScancode key, bool isDown)
    {
        Action<KeyScancode>[] callbacks;
        lock (_subscriptions)
        {
            callbacks = _subscriptions.Where(s => s.Key == key && s.IsDown == isDown).Select(s => s.Callback).ToArray();
        }
        foreach (var callback in callbacks)
        {
            callback(key);
        }
    }

    private IDisposable Add((KeyScancode, bool, Action<KeyScancode>) subscription)
    {
        lock (_subscriptions)
        {
            _subscriptions.Add(subscription);
        }
        return new Unsubscriber(() =>
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(subscription);
            }
        });
    }

    private sealed class Unsubscriber(Action dispose) : IDisposable
    {
        public void Dispose() => dispose();
    }
}
