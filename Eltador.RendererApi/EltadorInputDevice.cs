namespace Eltador.RendererApi;

/// <summary>The device the user drives the renderer with.</summary>
public enum EltadorInputDevice
{
    KeyboardAndMouse,
    Controller,
}
