/*
 * Lists the attribute dictionaries attached to an entity, either by name or by enumeration.
 * Enumeration collects the Ruby dictionaries into a managed list by handing a native callback a
 * pointer to that list.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

partial class AttributeDictionaries : Entity, IAttributeDictionaries
{
    internal AttributeDictionaries(RubyValue value) : base(value)
    {
    }

    /// <summary>
    /// The Ruby result goes through Create, so the indexer may return whatever Create yields for a
    /// name that has no dictionary.
    /// </summary>
    public IAttributeDictionary this[string name] => Create<IAttributeDictionary>(RubyApi.rb_funcallv(Value, "[]", name));

    public IEnumerator<IAttributeDictionary> GetEnumerator()
    {
        // A fresh list is built on each enumeration, so changes made in Ruby show up the next time
        // the collection is enumerated.
        return GetAllAttributeDictionaries().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    [UnmanagedCallersOnly]
    internal unsafe static RubyValue AddAttributeDictionary(RubyValue arg, RubyValue data, int numberOfParameters, RubyValue* parameters)
    {
        try
        {
            // data must be the address of a live List<IAttributeDictionary>. Values that Create
            // does not turn into an IAttributeDictionary are skipped.
            var result = Unsafe.AsRef<List<IAttributeDictionary>>((void*)(nint)data);
            if (Create<IAttributeDictionary>(arg) is IAttributeDictionary dic)
                result.Add(dic);
            return RubyValue.Nil;
        }
        catch (System.Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }
}
