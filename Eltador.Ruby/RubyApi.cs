/*
 * The Ruby C API as the wrappers call it. Every call that can raise runs inside a small Ruby
 * dispatcher that rescues the exception, so no longjmp crosses a managed frame; a rescued
 * exception comes back as a RubyException. Callbacks from Ruby into managed code must not throw
 * either: they pass an exception to RecoverFromException, which reports it on the Ruby console.
 */
using System.Text;

namespace Eltador.Ruby;

public static unsafe class RubyApi
{
    private const string DispatcherSource = """
        module EltadorRubyInterop
          def self.call(receiver, method, *args, &block)
            [true, receiver.__send__(method, *args, &block)]
          rescue Exception => e
            [false, "#{e.class}: #{e.message}"]
          end
        end
        EltadorRubyInterop
        """;

    private static readonly RubyValue Dispatcher;
    private static readonly RubyId IdCall = "call";
    private static readonly RubyValue KernelModule;

    static RubyApi()
    {
        Object = Native.Object;
        Dispatcher = rb_eval_string(DispatcherSource);
        KernelModule = rb_funcallv(Object, "const_get", "Kernel");
    }

    public static RubyValue Object { get; }

    public static RubyValue rb_funcallv(RubyValue receiver, RubyId method, params RubyValue[] args) =>
        Dispatch(receiver, method, args, 0, RubyValue.Nil);

    /// <summary>
    /// Calls the method with a block: Ruby calls block(yieldedArg, data, argc, argv) for each yield.
    /// The block may be kept by the receiver and called later; data must stay valid as long.
    /// </summary>
    public static RubyValue rb_block_call(RubyValue receiver, RubyId method, RubyValue[] args,
        delegate* unmanaged<RubyValue, RubyValue, int, RubyValue*, RubyValue> block, RubyValue data) =>
        Dispatch(receiver, method, args, (nint)block, data);

    private static RubyValue Dispatch(RubyValue receiver, RubyId method, RubyValue[] args, nint block, RubyValue data)
    {
        // The arguments sit on the native stack, where Ruby's GC sees them.
        var argc = args.Length + 2;
        var argv = stackalloc RubyValue[argc];
        argv[0] = receiver;
        argv[1] = method;
        for (var i = 0; i < args.Length; i++)
        {
            argv[i + 2] = args[i];
        }
        var result = block == 0
            ? Native.rb_funcallv(Dispatcher, IdCall.Id, argc, argv)
            : Native.rb_block_call(Dispatcher, IdCall.Id, argc, argv, block, data);
        var value = Native.rb_ary_entry(result, 1);
        if (Native.rb_ary_entry(result, 0) != RubyValue.True)
        {
            throw new RubyException(value);
        }
        return value;
    }

    internal static RubyValue Kernel(string conversion, RubyValue value) => rb_funcallv(KernelModule, conversion, value);

    public static RubyValue rb_const_get(RubyValue module, RubyId name) => rb_funcallv(module, "const_get", name);

    public static RubyValue rb_path2class(string path) => rb_funcallv(Object, "const_get", path);

    public static RubyValue rb_define_module(string name)
    {
        fixed (byte* ptr = Encoding.UTF8.GetBytes(name + "\0"))
        {
            return Native.rb_define_module(ptr);
        }
    }

    public static RubyValue rb_eval_string(string code)
    {
        int state;
        RubyValue result;
        fixed (byte* ptr = Encoding.UTF8.GetBytes(code + "\0"))
        {
            result = Native.rb_eval_string_protect(ptr, &state);
        }
        if (state != 0)
        {
            var error = Native.rb_errinfo();
            Native.rb_set_errinfo(RubyValue.Nil);
            throw new RubyException(rb_funcallv(error, "full_message"));
        }
        return result;
    }

    public static RubyValue rb_hash_aref(RubyValue hash, RubyValue key) => rb_funcallv(hash, "[]", key);

    /// <summary>Calls func(key, value, data) for each entry; the value is made a Hash first (Hash(value)).</summary>
    public static void rb_hash_foreach(RubyValue hash, delegate* unmanaged<RubyValue, RubyValue, RubyValue, StRetval> func, RubyValue data) =>
        Native.rb_hash_foreach(Kernel("Hash", hash), (nint)func, data);

    public static RubyValue rb_class_new_instance(ReadOnlySpan<RubyValue> args, RubyValue rubyClass) =>
        rb_funcallv(rubyClass, "new", args.ToArray());

    public static RubyValue rb_class_get_superclass(RubyValue rubyClass) => Native.rb_class_get_superclass(rubyClass);

    /// <summary>A new anonymous subclass, kept alive for the life of the VM.</summary>
    public static RubyValue rb_class_new(RubyValue superclass)
    {
        var rubyClass = Native.rb_class_new(superclass);
        Native.rb_gc_register_mark_object(rubyClass);
        return rubyClass;
    }

    /// <summary>Defines a method whose body is an unmanaged function taking self and arity arguments.</summary>
    public static void rb_define_method(RubyValue rubyClass, string name, nint function, int arity)
    {
        fixed (byte* ptr = Encoding.UTF8.GetBytes(name + "\0"))
        {
            Native.rb_define_method(rubyClass, ptr, function, arity);
        }
    }

    /// <summary>Keeps the object alive for the life of the VM.</summary>
    public static void rb_gc_register_mark_object(RubyValue value) => Native.rb_gc_register_mark_object(value);

    /// <summary>A T_DATA object of rubyClass holding data; Ruby calls free(data) when it is collected.</summary>
    public static RubyValue rb_data_object_wrap(RubyValue rubyClass, nint data, delegate* unmanaged<nint, void> free) =>
        Native.rb_data_object_wrap(rubyClass, data, 0, (nint)free);

    /// <summary>DATA_PTR of a T_DATA object (struct RData: flags, klass, dmark, dfree, data).</summary>
    public static nint GetDataPointer(RubyValue value) => ((nint*)(nint)value)[4];

    /// <summary>Reports the exception on the Ruby console and gives nil as the callback's result.</summary>
    public static RubyValue RecoverFromException(this Exception exception)
    {
        LogException(exception);
        return RubyValue.Nil;
    }

    public static void LogException(Exception exception)
    {
        try
        {
            rb_funcallv(KernelModule, "warn", exception.ToString());
        }
        catch (RubyException)
        {
        }
    }
}
