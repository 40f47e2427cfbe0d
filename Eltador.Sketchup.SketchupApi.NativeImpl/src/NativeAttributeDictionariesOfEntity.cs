/*
 * Lists the named metadata dictionaries attached to one entity and finds one of them by name. Each
 * enumeration or lookup asks the native side again, first for the count and then for the handles,
 * and wraps every handle in a new dictionary object.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeAttributeDictionariesOfEntity(NativeSketchupModel model,
    NativeEntity.EntityRef handle, IEntity? parent)
    : NativeEntity(model, default, parent), IAttributeDictionaries
{
    /// <summary>
    /// The entity handle is kept here because the base class is given a default handle.
    /// </summary>
    private readonly NativeEntity.EntityRef _handle = handle;

    public IEnumerator<IAttributeDictionary> GetEnumerator()
    {
        return GetAttributeDictionariesOfEntity().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUEntityGetNumAttributeDictionaries")]
    private static partial SUResult GetNumAttributeDictionaries(NativeEntity.EntityRef entity, out long count);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUEntityGetAttributeDictionaries")]
    private static partial SUResult GetAttributeDictionaries(NativeEntity.EntityRef entity, long len,
        [Out] NativeAttributeDictionary.AttributeDictionaryRef[] dictionaries, out long count);

    public IAttributeDictionary? this[string name]
    {
        get
        {
            // The scan is linear, and the first dictionary whose name matches is returned. Because
            // of that, a name that appears twice always resolves to the earlier dictionary.
            foreach (var x in GetAttributeDictionariesOfEntity())
            {
                if (x.Name == name)
                    return x;
            }
            return null;
        }
    }

    private IEnumerable<NativeAttributeDictionary> GetAttributeDictionariesOfEntity()
    {
        // The array is sized from this count, so the second call fills exactly that many slots.
        GetNumAttributeDictionaries(_handle, out var count);
        var dictionaries = new NativeAttributeDictionary.AttributeDictionaryRef[count];
        GetAttributeDictionaries(_handle, count, dictionaries, out _);
        // Select is lazy, so the wrappers are built while the caller enumerates. Each wrapper gets
        // this object's Parent, the owning entity, rather than this collection.
        return dictionaries.Select(x => new NativeAttributeDictionary(NativeModel, x, Parent!));
    }
}
