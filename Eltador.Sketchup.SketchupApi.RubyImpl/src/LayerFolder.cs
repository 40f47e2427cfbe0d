/*
 * Wraps a host layer folder, returning its visibility, its nested folders, its layers and the
 * single entity its folder method yields.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Linq;
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
// LayerFolder[layer_folder]
//    Represents a folder for organizing a group of layers.
//    Each folder can contain an array of folders or layers.

class LayerFolder : Entity, ILayerFolder
{
	private static readonly RubyId IdVisible = "visible?";
	private static readonly string IdFolders = "folders";
	private static readonly string IdFolder = "folder";	
	private static readonly string IdLayers = "layers";

	public bool IsVisible => RubyApi.rb_funcallv(Value, IdVisible);

	internal LayerFolder(RubyValue value) : base(value) { }

	/// <summary>
	/// Each array element is wrapped by Entity.Create, and elements it returns null for are
	/// dropped. The result can therefore be shorter than the Ruby array, and is empty when that
	/// array is empty; GetLayers works the same way.
	/// </summary>
	public ILayerFolder[] GetFolders() =>
		((RubyValue[])RubyApi.rb_funcallv(Value, IdFolders))
		.Select(Entity.Create<ILayerFolder>)
		.Where((x) => x != null).ToArray();
	
	public ILayerFolder GetFolder() => 
		Entity.Create<ILayerFolder>(RubyApi.rb_funcallv(Value, IdFolder));

	public ILayer[] GetLayers() =>
		((RubyValue[])RubyApi.rb_funcallv(Value, IdLayers))
		.Select(Entity.Create<ILayer>)
		.Where((x) => x != null).ToArray();
}
