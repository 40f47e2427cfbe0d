/*
 * Presents a native material as an IMaterial, fetching name, color, opacity, texture and type from
 * the native side on each property read. Setters and texture changes throw NotSupportedException,
 * so the wrapper never changes the model. The texture it returns is wrapped with this material as
 * its parent entity.
 */
using System;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeMaterial : NativeEntity, IMaterial
    {
        /// <summary>
        /// Native material reference, fixed at construction and passed to every query.
        /// </summary>
        private readonly MaterialRef _handle;

        /// <inheritdoc cref="IMaterial.Alpha" />
        public double Alpha
        {
            get
            {
                GetOpacity(_handle, out var alpha);
                return alpha;
            }
            set => throw new NotSupportedException();
        }

        /// <inheritdoc cref="IMaterial.Color" />
        public gvec4<byte> Color
        {
            get
            {
                GetColor(_handle, out var color);
                // Copies the four native channels into the vector in R, G, B, A order, without
                // scaling.
                return new gvec4<byte>(color.R, color.G, color.B, color.A);
            }
            set => throw new NotSupportedException();
        }

        /// <inheritdoc cref="IMaterial.MaterialType" />
        public MaterialType MaterialType
        {
            get
            {
                GetType(_handle, out var type);
                // Returned directly as MaterialType, which relies on a conversion from
                // SUMaterialType.
                return type;
            }
        }

        /// <inheritdoc cref="IMaterial.ColorizeType" />
        public ColorizeType ColorizeType { get; set; }

        /// <inheritdoc cref="IMaterial.ColorizeDeltas" />
        public double[] ColorizeDeltas => throw new NotSupportedException();

        /// <inheritdoc cref="IMaterial.Name" />
        public string Name
        {
            get
            {
                string name = null;
                GetName(_handle, ref name);
                return name;
            }
        }

        /// <inheritdoc cref="IMaterial.DisplayName" />
        public string DisplayName => Name;

        /// <inheritdoc cref="IMaterial.Texture" />
        public ITexture Texture
        {
            get
            {
                GetTexture(_handle, out var texture);
                // A zero handle means the material has no texture, so null is returned instead of
                // a wrapper.
                if (texture.Handle == 0)
                    return null;

                return new NativeTexture(NativeModel, texture, this);
            }
        }

        /// <inheritdoc cref="IMaterial.UsesAlpha" />
        public bool UsesAlpha
        {
            get
            {
                GetUseOpacity(_handle, out var useOpacity);
                return useOpacity;
            }
        }

        /// <summary>
        /// The base constructor gets the entity form of the handle, which is derived before _handle
        /// is assigned.
        /// </summary>
        public NativeMaterial(NativeSketchupModel model, MaterialRef handle, IEntity parent)
            : base (model, ToEntity(handle), parent)
        {
            _handle = handle;
        }

        /// <inheritdoc cref="IMaterial.SetTexture(string)"/>
        public void SetTexture(string filename) => throw new NotSupportedException();
    }
}
