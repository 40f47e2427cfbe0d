/*
 * Wraps a layer folder, reporting its visibility and reaching its parent folder, child folders and
 * contained layers, each fetched from Ruby on every call.
 */
using System;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class LayerFolder : Entity, ILayerFolder
    {
        public LayerFolder(RubyValue value) : base(value)
        {
        }
        /// <summary>
        /// A nil value becomes null rather than a wrapper around nil.
        /// </summary>
        public static ILayerFolder CreateLayerFolder(RubyValue value) => value == RubyValue.Nil ? null : new LayerFolder(value);

        public bool IsVisible => (bool)Value.Funcall(IdVisible);

        /// <summary>
        /// The Ruby array is converted to RubyValue[], and each element is wrapped directly in a
        /// new LayerFolder without the nil check that CreateLayerFolder applies.
        /// </summary>
        public ILayerFolder[] GetFolders() => Array.ConvertAll<RubyValue, ILayerFolder>((RubyValue[])Value.Funcall(IdFolders), value => new RubyImpl.Sketchup.LayerFolder(value));

        public ILayerFolder GetFolder() => LayerFolder.CreateLayerFolder(Value.Funcall(IdFolder));

        public ILayer[] GetLayers() => Array.ConvertAll<RubyValue, ILayer>((RubyValue[])Value.Funcall(IdLayers), value => new RubyImpl.Sketchup.Layer(value));
        
        private static readonly RubyId IdVisible = "visible?";
        private static readonly string IdFolders = "folders";
        private static readonly string IdFolder = "folder";
        private static readonly string IdLayers = "layers";
    }
}
