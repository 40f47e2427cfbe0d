/*
 * Declares the native calls the material wrapper uses to read a material's entity reference, name,
 * color, texture, opacity, opacity flag and type. Each call takes the material reference by value
 * and returns an SUResult, with the value in an out or ref parameter.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Runtime.InteropServices.Marshalling;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeMaterial
    {
        /// <summary>
        /// Opaque reference that wraps the pointer-sized native handle for one material.
        /// </summary>
        public readonly struct MaterialRef
        {
            public nint Handle { get; init; }
        }

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialToEntity")]
        private static partial NativeEntity.EntityRef ToEntity(
            NativeMaterial.MaterialRef material);

        /// <summary>
        /// The name crosses as a native string reference, and StringRefMarshaller turns it into the
        /// managed string handed back through ref.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetName")]
        private static partial SUResult GetName(
            NativeMaterial.MaterialRef material,
            [MarshalUsing(typeof(StringRefMarshaller))]
            ref string name);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetColor")]
        private static partial SUResult GetColor(
            NativeMaterial.MaterialRef material,
            out SUColor color);

        /// <summary>
        /// The texture comes back as a reference, and a zero handle in it means the material has no
        /// texture.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetTexture")]
        private static partial SUResult GetTexture(
            NativeMaterial.MaterialRef material,
            out NativeTexture.TextureRef texture);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetOpacity")]
        private static partial SUResult GetOpacity(
            NativeMaterial.MaterialRef material,
            out double alpha);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetUseOpacity")]
        private static partial SUResult GetUseOpacity(
            NativeMaterial.MaterialRef material,
            [MarshalAs(UnmanagedType.I1)] out bool useOpacity);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMaterialGetType")]
        private static partial SUResult GetType(
            NativeMaterial.MaterialRef material,
            out SUMaterialType type);
    }
}
