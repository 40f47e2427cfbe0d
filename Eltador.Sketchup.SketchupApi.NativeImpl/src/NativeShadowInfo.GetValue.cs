/*
 * Reads one shadow-info value by key into a boxed managed value (the handle-based overload that
 * GetValue(string) uses).
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeShadowInfo
    {
        [LibraryImport("SketchUpAPI", EntryPoint = "SUShadowInfoGetValue")]
        private static partial SUResult GetValue(ShadowInfoRef shadowInfo, [MarshalUsing(typeof(Utf8StringMarshaller))] string key,
            [MarshalUsing(typeof(TypedValueRefMarshaller))] ref object? valueOut);
    }
}
