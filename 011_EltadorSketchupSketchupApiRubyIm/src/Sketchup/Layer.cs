/*
 * Exposes a layer's visibility, name and folder. It decides whether the layer is layer zero
 * through a small Ruby helper class, which the static constructor defines once before any Layer
 * member is used.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Layer : Entity, ILayer
    {
        private static readonly RubyId IdVisible = "visible?";
        private static readonly RubyId IdName = "name";
        private static readonly RubyId IdFolder = "folder";
        
        private static readonly RubyValue LayerHelperClass;
                
        /// <summary>
        /// One constant supplies both the method name written into the Ruby source and the RubyId
        /// used to call it, so the two always match.
        /// </summary>
        private const string CheckLayerZeroName = "check_layer_zero";
        private static readonly RubyId CheckLayerZero = CheckLayerZeroName;

        static Layer()
            {
            // The helper returns the result of comparing the layer with nil, or -1 when that
            // comparison raises, so the error never reaches the managed caller.
            RubyApi.rb_eval_string($"""
            module Eltador
            	class LayerHelperClass
            		def self.{CheckLayerZeroName}(layer)
                        begin
            	            layer <=> nil
                        rescue
                            -1
                        end
                    end
            	end
            end
            """);
        
            // Looks up the class just defined inside the Eltador module, whose handle comes from
            // rb_define_module.
            LayerHelperClass = RubyApi.rb_const_get(RubyApi.rb_define_module("Eltador"), "LayerHelperClass");
        }

        public Layer(RubyValue value) : base(value)
        {
        }

        public bool IsVisible => (bool)this.Value.Funcall(IdVisible);

        /// <summary>
        /// True only when the helper's result converts to 0; the -1 from a raised comparison gives
        /// false.
        /// </summary>
        public bool IsLayerZero => (int)LayerHelperClass.Funcall(CheckLayerZero, this.Value) == 0;

        public string Name => (string)this.Value.Funcall(IdName);

        public ILayerFolder Folder => LayerFolder.CreateLayerFolder(this.Value.Funcall(IdFolder));
    }
}
