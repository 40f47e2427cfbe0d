/*
 * Reads the sun and shadow settings of a model, or of one scene, through a native shadow-info
 * handle. Each setting is looked up by a string key on every property access. Instances come only
 * from the two Create methods, which fetch the handle from the model or the scene and wrap it.
 * Nothing is cached, so every getter makes a fresh native lookup. All setters throw and observer
 * registration does nothing, so the object is read-only.
 */
using System.Buffers;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;
using IEntity = Eltador.Sketchup.SketchupApi.Sketchup.IEntity;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeShadowInfo : NativeEntity, IShadowInfo
    {
        #region Helper Types

        public readonly struct ShadowInfoRef
        {
            public IntPtr Handle { get; init; }
        }

        #endregion

        #region P/Invoke

        [LibraryImport("SketchUpAPI", EntryPoint = "SUShadowInfoGetValue")]
        internal static unsafe partial SUResult SUShadowInfoGetValue(ShadowInfoRef __shadowInfo_native, byte* __key_native, TypedValueRefMarshaller.TypedValueRef* __valueOut_native);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetShadowInfo")]
        private static partial SUResult ModelGetShadowInfo(NativeSketchupModel.ModelRef model, out ShadowInfoRef shadowInfo);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetShadowInfo")]
        private static partial SUResult SceneGetShadowInfo(NativePage.SceneRef scene, out ShadowInfoRef shadowInfo);

        #endregion

        /// <summary>
        /// Native handle obtained once in Create; every property reads through it.
        /// </summary>
        private readonly ShadowInfoRef _handle;

        /// <summary>
        /// The base receives a default entity reference, not one derived from the shadow-info
        /// handle.
        /// </summary>
        private NativeShadowInfo(NativeSketchupModel model, ShadowInfoRef handle, IEntity? parent) 
            : base(model, new(), parent)
        {
            _handle = handle;
        }

        /// <summary>
        /// Unboxing with (double) throws NullReferenceException if the lookup leaves the value
        /// null, and InvalidCastException if it holds another boxed type.
        /// </summary>
        public double Latitude => (double)GetValue("Latitude")!;

        public double Longitude => (double)GetValue("Longitude")!;

        public double NorthAngle => (double)GetValue("NorthAngle")!;

        public dvec3 SunDirection => (dvec3)GetValue("SunDirection")!;

        public DateTime ShadowTime
        {
            // Represents: Jan. 1, 1970 12:00 AM UTC. (unix epoch)
            get
            {
                object? value = GetValue("ShadowTime_time_t");

                // The native value may arrive as either a 64-bit or a 32-bit integer count of
                // seconds; any other type, including null, throws ArgumentOutOfRangeException.
                long ticks = value switch {
                    long v => v,
                    int v => v,
                    _ => throw new ArgumentOutOfRangeException(),
                };

                // Adds the seconds to the fixed base, so 3600 gives one hour past it; the
                // resulting DateTime has Kind Unspecified.
                return new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(ticks);
            }
            set => 
                throw new NotSupportedException();
        }

        public double TimeZoneOffset => (double)GetValue("TZOffset")!;

        public bool DisplayShadows
        {
            get => (bool)GetValue("DisplayShadows")!;
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Both observer methods are empty, so registered observers are never notified.
        /// </summary>
        public void AddObserver(IShadowInfoObserver observer) { }

        public void RemoveObserver(IShadowInfoObserver observer) { }


        /// <summary>
        /// Routes through the handle-based overload, which fills value by ref; the typed properties
        /// above cast the boxed result.
        /// </summary>
        private object? GetValue(string key)
        {
            object? value = null;
            GetValue(_handle, key, ref value);
            return value;
        }

        #region Extensions and Helpers

        /// <summary>
        /// Model-level settings: the model supplies both the native model handle and the owner
        /// passed to the entity base.
        /// </summary>
        public static NativeShadowInfo Create(NativeSketchupModel model, IEntity? parent)
        {
            ModelGetShadowInfo(model.Model, out var handle);
            return new NativeShadowInfo(model, handle, parent);
        }

        /// <summary>
        /// Scene-level settings: the handle comes from the scene, while model serves only as the
        /// owner for the base.
        /// </summary>
        public static NativeShadowInfo Create(NativePage.SceneRef sceneRef, NativeSketchupModel model, IEntity? parent)
        {
            SceneGetShadowInfo(sceneRef, out var handle);
            return new NativeShadowInfo(model, handle, parent);
        }

        #endregion
    }
}
