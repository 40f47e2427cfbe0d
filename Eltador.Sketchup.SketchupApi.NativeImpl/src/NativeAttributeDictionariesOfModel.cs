/*
 * Lists the named metadata dictionaries attached to the model itself and finds one of them by
 * name. It mirrors the per-entity collection, but it reads through the model handle, so every
 * enumeration queries the native side again and wraps each result in a fresh dictionary object.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeAttributeDictionariesOfModel(NativeSketchupModel model,
    NativeSketchupModel.ModelRef handle, IEntity? parent)
    : NativeEntity(model, default, parent), IAttributeDictionaries
{
    /// <summary>
    /// The model handle is stored here because the base class receives a default entity handle.
    /// </summary>
    private readonly NativeSketchupModel.ModelRef _handle = handle;

    public IEnumerator<IAttributeDictionary> GetEnumerator()
    {
        return GetAttributeDictionariesOfModel().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUModelGetNumAttributeDictionaries")]
    private static partial SUResult GetNumAttributeDictionaries(NativeSketchupModel.ModelRef model, out long count);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUModelGetAttributeDictionaries")]
    private static partial SUResult GetAttributeDictionaries(NativeSketchupModel.ModelRef model, long len,
        [Out] NativeAttributeDictionary.AttributeDictionaryRef[] dictionaries, out long count);

    public IAttributeDictionary? this[string name]
    {
        get
        {
            // Each lookup fetches the whole list again and returns the first dictionary with an
            // equal name, or null if none matches.
            foreach (var x in GetAttributeDictionariesOfModel())
            {
                if (x.Name == name)
                    return x;
            }
            return null;
        }
    }

    private IEnumerable<NativeAttributeDictionary> GetAttributeDictionariesOfModel()
    {
        // The native functions are called in a fixed order: first the count, then an array of that
        // size is allocated, then the handles are filled into it.
        GetNumAttributeDictionaries(_handle, out var count);
        var dictionaries = new NativeAttributeDictionary.AttributeDictionaryRef[count];
        GetAttributeDictionaries(_handle, count, dictionaries, out _);
        // The dictionaries are created lazily as the sequence is enumerated, and each one records
        // this collection's Parent as its owner.
        return dictionaries.Select(x => new NativeAttributeDictionary(NativeModel, x, Parent!));
    }
}
