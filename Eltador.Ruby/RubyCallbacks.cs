/*
 * Builds the Ruby classes whose methods are managed callbacks. A callback class is a static class
 * with [UnmanagedCallersOnly] methods taking self and then the Ruby arguments, all RubyValue; each
 * becomes the Ruby method of the same name with a lower-case first letter (OnActivateModel ->
 * onActivateModel), with one Ruby parameter less than it has. Its one [UnmanagedCallersOnly]
 * method taking a pointer frees the managed object of a collected Ruby object.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace Eltador.Ruby;

public static unsafe class RubyCallbacks
{
    private static IEnumerable<MethodInfo> Callbacks(Type type) =>
        type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.GetCustomAttribute<UnmanagedCallersOnlyAttribute>() != null);

    /// <summary>Defines the callback methods of type on rubyClass and returns rubyClass.</summary>
    public static RubyValue DefineMethods(RubyValue rubyClass, Type type)
    {
        foreach (var method in Callbacks(type))
        {
            var parameters = method.GetParameters();
            if (parameters.Length == 0 || parameters.Any(p => p.ParameterType != typeof(RubyValue)))
            {
                continue;
            }
            var name = char.ToLowerInvariant(method.Name[0]) + method.Name[1..];
            RubyApi.rb_define_method(rubyClass, name, method.MethodHandle.GetFunctionPointer(), parameters.Length - 1);
        }
        return rubyClass;
    }

    /// <summary>A new class (a subclass of superclass, else of Object) with the callback methods of type.</summary>
    public static RubyValue DefineClass(Type type, RubyValue? superclass = null) =>
        DefineMethods(RubyApi.rb_class_new(superclass ?? RubyApi.Object), type);

    /// <summary>The Ruby object of rubyClass standing for managed, the same one on every call.</summary>
    public static RubyValue Wrap<T>(RubyValue rubyClass, Type type, T managed) where T : class
    {
        var free = Callbacks(type).Single(m => m.GetParameters() is [{ ParameterType: var p }] && p == typeof(nint));
        return Allocator<T>.GetOrCreate(rubyClass, managed, (delegate* unmanaged<nint, void>)free.MethodHandle.GetFunctionPointer());
    }
}
