/*
 * Writes the texture's image to a file (the path is passed as UTF-8).
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeTexture
{
    [LibraryImport("SketchUpAPI", EntryPoint = "SUTextureWriteToFile")]
    private static partial SUResult WriteToFile(TextureRef texture, [MarshalUsing(typeof(Utf8StringMarshaller))] string filePath);
}
