/*
 * Declares the native calls that the tag-folder wrapper uses. Each call takes a folder reference
 * by value and returns an SUResult, with its answer in an out parameter. Array reads take two
 * steps: first ask for a count, then pass a buffer of that length to be filled.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeLayerFolder
    {
        /// <summary>
        /// Opaque reference to a native folder; callers treat a Handle of zero as no folder.
        /// </summary>
        public readonly struct LayerFolderRef
        {
            public nint Handle { get; init; }
        }

        /// <summary>
        /// Turns the folder reference into the generic entity reference that the base class
        /// constructor needs.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderToEntity")]
        private static partial NativeEntity.EntityRef ToEntity(
            NativeLayerFolder.LayerFolderRef layerFolder);

        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderGetNumLayers")]
        private static partial SUResult GetNumLayers(
            NativeLayerFolder.LayerFolderRef layerFolder,
            out long count);

        /// <summary>
        /// len is the capacity of layers, and count comes back as the number of entries written
        /// into it.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderGetLayers")]
        private static partial SUResult GetLayers(
            NativeLayerFolder.LayerFolderRef layerFolder,
            long len,
            [Out] NativeLayer.LayerRef[] layers,
            out long count);

        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderGetNumLayerFolders")]
        private static partial SUResult GetNumLayerFolders(
            NativeLayerFolder.LayerFolderRef layerFolder,
            out long count);

        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderGetLayerFolders")]
        private static partial SUResult GetLayerFolders(
            NativeLayerFolder.LayerFolderRef layerFolder,
            long len,
            [Out] NativeLayerFolder.LayerFolderRef[] layerFolders,
            out long count);

        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderGetParentLayerFolder")]
        private static partial SUResult GetParentLayerFolder(
            NativeLayerFolder.LayerFolderRef layerFolder,
            out NativeLayerFolder.LayerFolderRef parent);

        /// <summary>
        /// Single-byte marshaling matches the native one-byte bool instead of the default four-byte
        /// form.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SULayerFolderGetVisibility")]
        private static partial SUResult GetVisibility(
            NativeLayerFolder.LayerFolderRef layerFolder,
            [MarshalAs(UnmanagedType.I1)] out bool visible);

    }
}
