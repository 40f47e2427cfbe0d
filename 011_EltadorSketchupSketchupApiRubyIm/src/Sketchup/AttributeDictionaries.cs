/*
 * Reads a Ruby collection of attribute dictionaries by name and enumerates all of them as
 * wrappers. CollectAttributeDictionary is an unmanaged per-item callback that appends each yielded
 * Ruby value to a list whose address travels in the data argument.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

partial class AttributeDictionaries : Entity, IAttributeDictionaries
{
    public AttributeDictionaries(RubyValue value) : base(value)
    {
    }

    #region Drawing Methods

    public IAttributeDictionary? this[string name]
    {
        get
        {
            RubyValue attributeDictionary = RubyApi.rb_funcallv(Value, "[]", (RubyValue)name);

            // A missing name yields Nil from Ruby, returned here as null.
            if (attributeDictionary == RubyValue.Nil)
                return null;

            return new AttributeDictionary(attributeDictionary);
        }
    }

    #endregion

    public IEnumerator<IAttributeDictionary> GetEnumerator()
    {
        // Enumerates the list GetAllAttributeDictionaries returns.
        var list = GetAllAttributeDictionaries();
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    [UnmanagedCallersOnly]
    internal static unsafe RubyValue CollectAttributeDictionary(RubyValue arg, RubyValue data, int numberOfParameters,
        RubyValue* parameters)
    {
        try
        {
            // Data is read as the address of a variable holding the list, so that variable must
            // stay valid for the whole iteration.
            ref var list = ref Unsafe.AsRef<List<IAttributeDictionary>>((void*)(nint) data);
            list.Add(new AttributeDictionary(arg));
            return RubyValue.Nil;
        }
        catch (Exception ex)
        {
            return RubyApi.RecoverFromException(ex);
        }
    }
}
