/*
 * Wraps a material. It reads and writes alpha, color, colorize type and texture on the Ruby
 * object: each setter calls the matching Ruby writer at once, and each getter reads again every
 * time.
 */
using System.Linq;
using GlmSharp;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Material : Entity, IMaterial
    {
        /// <summary>
        /// Private, so instances come only from CreateMaterial, which maps nil to null.
        /// </summary>
        private Material(RubyValue value) : base(value)
        {
        }

        public double Alpha
        { 
            get => (double)this.Value.Funcall("alpha");
            set => this.Value.Funcall("alpha=", value);
        }

        public gvec4<byte> Color
        { 
            get => RubyImpl.Sketchup.Color.ToGlm(Value.Funcall("color"));
            // Color passes through Color.ToRuby when written and Color.ToGlm when read, as four
            // byte components.
            set => Value.Funcall("color=", RubyImpl.Sketchup.Color.ToRuby(value));
        }

        /// <summary>
        /// The Ruby value is first converted to int and then cast to the enum; an integer with no
        /// matching member still casts without error.
        /// </summary>
        public MaterialType MaterialType => (MaterialType)(int) Value.Funcall("materialType");

        public ColorizeType ColorizeType
        {
            get => (ColorizeType)(int)Value.Funcall("colorize_type");
            set => Value.Funcall("colorize_type=", (int)value);
        }

        /// <summary>
        /// Each element of the returned Ruby array is converted on its own with RubyValue's
        /// explicit double conversion.
        /// </summary>
        public double[] ColorizeDeltas => ((RubyValue[])this.Value.Funcall("colorize_deltas")).Select(x => (double)x).ToArray();

        public string Name => (string)this.Value.Funcall("name");

        public string DisplayName => (string)this.Value.Funcall("display_name");

        public ITexture Texture => RubyImpl.Sketchup.Texture.Create(Value.Funcall("texture"));

        public bool UsesAlpha => (bool)this.Value.Funcall("use_alpha?");

        public void SetTexture(string filename)
        {
            Value.Funcall("texture=", filename);
        }

        public static IMaterial CreateMaterial(RubyValue value) => value == RubyValue.Nil ? null : new Material(value);
    }
}
