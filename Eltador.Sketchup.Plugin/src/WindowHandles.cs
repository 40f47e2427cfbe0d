/*
 * Mutable holder for the host's main window handle, read by SketchupEnvironment.
 */
namespace Eltador.Sketchup.Plugin;

public class WindowHandles
{
    public nint ProcessMainWindowHandle { get; set; }
}
