/*
 * Wraps the host layer collection, attaching and detaching observers and listing every layer by
 * index.
 */
using System.Linq;

using Eltador.Sketchup.SketchupApi.Sketchup;

using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class Layers : Entity, ILayers
{
	private static readonly RubyId IdAt = "at";

	internal Layers(RubyValue value) : base(value) { }

	public void AddObserver(ILayersObserver observer) => RubyApi.rb_funcallv(Value, "add_observer", LayersObserver.GetRubyValue(observer));

	public void RemoveObserver(ILayersObserver observer) => RubyApi.rb_funcallv(Value, "remove_observer", LayersObserver.GetRubyValue(observer));

	/// <summary>
	/// Asks for length once, then calls at for each index, so three layers mean at(0), at(1),
	/// at(2); wrappers that come back null are dropped.
	/// </summary>
	public ILayer[] GetAllLayers()
	{
		var length = (int)RubyApi.rb_funcallv(Value, "length");
		var layers = new RubyValue[length];
		for(int i = 0; i < length; ++i)
		{
			layers[i] = RubyApi.rb_funcallv(Value, IdAt, i);
		}
		return layers.Select(Entity.Create<ILayer>).Where((x) => x != null).ToArray();
	}
}
