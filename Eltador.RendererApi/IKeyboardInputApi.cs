namespace Eltador.RendererApi;

/// <summary>The keys and input device of the renderer's window, which takes the keyboard while it has focus.</summary>
public partial interface IKeyboardInputApi
{
    void SubscribeToKeyDownEvent(KeyScancode key, Action<KeyScancode> callback, out IDisposable subscription);

    void SubscribeToKeyUpEvent(KeyScancode key, Action<KeyScancode> callback, out IDisposable subscription);

    void SubscribeToInputDeviceChangedEvent(Action<EltadorInputDevice> callback, ref IDisposable? subscription);

    void GetInputDevice(ref EltadorInputDevice device);
}
