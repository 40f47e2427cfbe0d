/*
 * Collects the dictionaries of an entity by calling each with AddAttributeDictionary as the block.
 */
using System.Runtime.CompilerServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

partial class AttributeDictionaries
{
    private unsafe List<IAttributeDictionary> GetAllAttributeDictionaries()
    {
        var result = new List<IAttributeDictionary>();
        RubyApi.rb_block_call(Value, "each", [], &AddAttributeDictionary, RubyValue.FromPointer((nint)Unsafe.AsPointer(ref result)));
        return result;
    }
}
