/*
 * Exposes one native metadata dictionary read-only: its name, its keys, and the string value
 * stored under a key. The dictionary handle is turned into an entity handle for the base class, so
 * the dictionary also behaves as an entity. Strings cross the native boundary through custom
 * marshallers, and every write operation throws.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeAttributeDictionary(NativeSketchupModel model,
    NativeAttributeDictionary.AttributeDictionaryRef handle, IEntity parent)
    : NativeEntity(model, DictionaryToEntity(handle), parent), IAttributeDictionary
{
    private readonly AttributeDictionaryRef _handle = handle;

    /// <summary>
    /// Gives the base class the entity view of this dictionary, so that entity operations apply to
    /// it.
    /// </summary>
    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUAttributeDictionaryToEntity")]
    private static partial EntityRef DictionaryToEntity(AttributeDictionaryRef dictionary);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUAttributeDictionaryGetName")]
    private static partial SUResult GetName(AttributeDictionaryRef dictionary,
        [MarshalUsing(typeof(StringRefMarshaller))] ref string name);

    public string Name
    {
        get
        {
            // The string starts as null, and the marshaller fills it through the ref parameter.
            var name = (string?)null;
            GetName(_handle, ref name!);
            return name!;
        }
    }

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUAttributeDictionaryGetValue")]
    private static partial SUResult GetValue(AttributeDictionaryRef dictionary,
        [MarshalUsing(typeof(Utf8StringMarshaller))] string key,
        [MarshalUsing(typeof(TypedValueRefMarshaller))] ref string? valueOut);

    /// <summary>
    /// The key is sent as UTF-8. The stored typed value comes back as a string through its
    /// marshaller, and the value stays null if nothing is written back.
    /// </summary>
    public string? this[string key]
    {
        get
        {
            var value = (string?)null;
            GetValue(_handle, key, ref value);
            return value;
        }
        set
        {
            // Dictionaries are read-only through this wrapper.
            throw new NotSupportedException();
        }
    }

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUAttributeDictionaryGetNumKeys")]
    private static partial SUResult GetNumKeys(AttributeDictionaryRef dictionary, out long count);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUAttributeDictionaryGetKeys", StringMarshalling = StringMarshalling.Custom, StringMarshallingCustomType = typeof(StringRefMarshaller))]
    private static partial SUResult GetKeys(AttributeDictionaryRef dictionary, long len,
        [Out, MarshalUsing(typeof(FixedStringArrayMarshaller<,>))]
        string[] keys, out long count);

    public string[]? GetKeys()
    {
        // The keys are read with a count-then-fill sequence, so the array length equals the
        // reported number of keys.
        GetNumKeys(_handle, out var count);
        var keys = new string[count];
        GetKeys(_handle, count, keys, out _);
        return keys;
    }

    public string? DeleteKey(string key)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This wraps the opaque native pointer and keeps the single-pointer layout that the native
    /// functions expect.
    /// </summary>
    public readonly struct AttributeDictionaryRef
    {
        public IntPtr Handle { get; init; }
    }
}
