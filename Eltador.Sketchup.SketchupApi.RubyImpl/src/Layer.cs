/*
 * Exposes a host layer, reading its visibility, name and folder through method ids converted once.
 * It tests for the default layer through a Ruby helper class, which the static constructor defines
 * once on first use of Layer.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class Layer : Entity, ILayer
{
	public bool IsVisible => RubyApi.rb_funcallv(Value, IdVisible);

	public bool IsLayerZero
	{
		get
		{
			// The helper returns layer <=> nil, or -1 if that comparison raises; only a result of
			// 0 makes IsLayerZero true.
			var result = (int)RubyApi.rb_funcallv(LayerHelperClass, CheckLayerZero, Value);
			return result == 0;
		}
	}

	public string Name => RubyApi.rb_funcallv(Value, IdName);

	public ILayerFolder Folder => Entity.Create<ILayerFolder>(RubyApi.rb_funcallv(Value, IdFolder));


    private static readonly RubyId IdVisible;
	private static readonly RubyId IdName;
	private static readonly RubyId IdFolder;

	private static readonly RubyValue LayerHelperClass;
	private const string CheckLayerZeroName = "check_layer_zero";
	private static readonly RubyId CheckLayerZero;

    static Layer()
	{
		IdVisible = "visible?";
		IdName = "name";
		IdFolder = "folder";
		CheckLayerZero = CheckLayerZeroName;

		// The helper must be evaluated before the constant lookup below, which finds it under the
		// Eltador module; rb_define_module returns that already existing module.
		RubyApi.rb_eval_string(
			"""
			module Eltador
				class LayerHelperClass
					def self.check_layer_zero(layer)
				        begin
					        layer <=> nil
				        rescue
				            -1
				        end
				    end
				end
			end
			""");

		var eltador = RubyApi.rb_define_module("Eltador");
		LayerHelperClass = RubyApi.rb_const_get(eltador, (RubyId)"LayerHelperClass");
	}

	internal Layer(RubyValue value) : base(value) { }
}
