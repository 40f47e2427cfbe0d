/*
 * Declares the two native calls that GetAllMaterials uses together. One reports how many materials
 * the model holds, and the other fills a buffer sized by the caller and reports how many it wrote.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeMaterials
    {
        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetNumMaterials")]
        private static partial SUResult ModelGetNumMaterials(
            NativeSketchupModel.ModelRef model,
            out long count);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetMaterials")]
        private static partial SUResult ModelGetMaterials(
            NativeSketchupModel.ModelRef model,
            long len,
            [Out] NativeMaterial.MaterialRef[] materials,
            out long count);

    }
}
