/*
 * Custom marshaller for a string array of fixed length that a native call fills: one empty native
 * string is created per slot before the call (the native side writes into existing strings), the
 * element marshaller (StringRefMarshaller) reads each slot back, and Free releases them all.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using StringRef = Eltador.Sketchup.SketchupApi.NativeImpl.StringRefMarshaller.StringRef;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

[ContiguousCollectionMarshaller]
[CustomMarshaller(typeof(CustomMarshallerAttribute.GenericPlaceholder[]), MarshalMode.Default, typeof(FixedStringArrayMarshaller<,>))]
public static unsafe class FixedStringArrayMarshaller<T, TUnmanagedElement> where TUnmanagedElement : unmanaged
{
    // The slot count is kept in the word before the slots, so Free knows how many to release.
    public static TUnmanagedElement* AllocateContainerForUnmanagedElements(T[]? managed, out int numElements)
    {
        numElements = managed?.Length ?? 0;
        var block = (nint*)NativeMemory.Alloc((nuint)(numElements + 1), (nuint)sizeof(nint));
        block[0] = numElements;
        var slots = (StringRef*)(block + 1);
        for (var i = 0; i < numElements; i++)
        {
            slots[i] = StringRefMarshaller.ConvertToUnmanaged(null!);
        }
        return (TUnmanagedElement*)slots;
    }

    public static ReadOnlySpan<T> GetManagedValuesSource(T[]? managed) => managed;

    public static Span<TUnmanagedElement> GetUnmanagedValuesDestination(TUnmanagedElement* unmanaged, int numElements) => new(unmanaged, numElements);

    public static T[]? AllocateContainerForManagedElements(TUnmanagedElement* unmanaged, int numElements) =>
        unmanaged == null ? null : new T[numElements];

    public static Span<T> GetManagedValuesDestination(T[]? managed) => managed;

    public static ReadOnlySpan<TUnmanagedElement> GetUnmanagedValuesSource(TUnmanagedElement* unmanaged, int numElements) => new(unmanaged, numElements);

    public static void Free(TUnmanagedElement* unmanaged)
    {
        if (unmanaged == null)
        {
            return;
        }
        var block = (nint*)unmanaged - 1;
        for (var i = 0; i < block[0]; i++)
        {
            StringRefMarshaller.Free(((StringRef*)unmanaged)[i]);
        }
        NativeMemory.Free(block);
    }
}
