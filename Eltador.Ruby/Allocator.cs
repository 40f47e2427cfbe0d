/*
 * Ties managed objects to Ruby T_DATA objects: the data pointer is a GC handle to the managed
 * object. The same managed object always gets the same Ruby object, which stays alive (it may be
 * registered with the host and removed again later by identity).
 */
using System.Runtime.InteropServices;

namespace Eltador.Ruby;

public static unsafe class Allocator<T> where T : class
{
    private static readonly Dictionary<T, RubyValue> Objects = new(ReferenceEqualityComparer.Instance);

    public static T Get(RubyValue self) => (T)GCHandle.FromIntPtr(RubyApi.GetDataPointer(self)).Target!;

    public static RubyValue GetOrCreate(RubyValue rubyClass, T managed, delegate* unmanaged<nint, void> free)
    {
        if (!Objects.TryGetValue(managed, out var value))
        {
            value = RubyApi.rb_data_object_wrap(rubyClass, GCHandle.ToIntPtr(GCHandle.Alloc(managed)), free);
            RubyApi.rb_gc_register_mark_object(value);
            Objects[managed] = value;
        }
        return value;
    }

    public static void Free(nint ptr)
    {
        var handle = GCHandle.FromIntPtr(ptr);
        Objects.Remove((T)handle.Target!);
        handle.Free();
    }
}
