/*
 * The entry points of the Ruby C API that this layer binds. The host has the Ruby VM loaded and
 * running; every call is made on the thread that runs it. None of these may raise a Ruby
 * exception: a raise unwinds with longjmp and must never cross a managed frame, so the calls
 * that can raise go through the dispatcher in RubyApi instead.
 */
using System.Runtime.InteropServices;

namespace Eltador.Ruby;

internal static unsafe class Native
{
    internal const string Library = "libruby-3.1.so.3.1";

    [DllImport(Library)] internal static extern RubyValue rb_funcallv(RubyValue recv, nint mid, int argc, RubyValue* argv);
    [DllImport(Library)] internal static extern RubyValue rb_block_call(RubyValue obj, nint mid, int argc, RubyValue* argv, nint blockFunc, RubyValue data);
    [DllImport(Library)] internal static extern nint rb_intern2(byte* name, nint length);
    [DllImport(Library)] internal static extern RubyValue rb_id2sym(nint id);
    [DllImport(Library)] internal static extern RubyValue rb_utf8_str_new(byte* ptr, nint length);
    [DllImport(Library)] internal static extern RubyValue rb_str_new(byte* ptr, nint length);
    [DllImport(Library)] internal static extern byte* rb_string_value_ptr(RubyValue* str);
    [DllImport(Library)] internal static extern RubyValue rb_float_new(double value);
    [DllImport(Library)] internal static extern RubyValue rb_ll2inum(long value);
    [DllImport(Library)] internal static extern long rb_num2ll(RubyValue value);
    [DllImport(Library)] internal static extern double rb_num2dbl(RubyValue value);
    [DllImport(Library)] internal static extern RubyValue rb_ary_new_capa(nint capacity);
    [DllImport(Library)] internal static extern RubyValue rb_ary_push(RubyValue array, RubyValue item);
    [DllImport(Library)] internal static extern RubyValue rb_ary_entry(RubyValue array, nint offset);
    [DllImport(Library)] internal static extern RubyValue rb_obj_class(RubyValue obj);
    [DllImport(Library)] internal static extern RubyValue rb_class_get_superclass(RubyValue klass);
    [DllImport(Library)] internal static extern RubyValue rb_class_new(RubyValue super);
    [DllImport(Library)] internal static extern RubyValue rb_define_module(byte* name);
    [DllImport(Library)] internal static extern RubyValue rb_eval_string_protect(byte* code, int* state);
    [DllImport(Library)] internal static extern RubyValue rb_errinfo();
    [DllImport(Library)] internal static extern void rb_set_errinfo(RubyValue error);
    [DllImport(Library)] internal static extern void rb_hash_foreach(RubyValue hash, nint func, RubyValue arg);
    [DllImport(Library)] internal static extern RubyValue rb_hash_aref(RubyValue hash, RubyValue key);
    [DllImport(Library)] internal static extern RubyValue rb_data_object_wrap(RubyValue klass, nint data, nint mark, nint free);
    [DllImport(Library)] internal static extern void rb_define_method(RubyValue klass, byte* name, nint func, int argc);
    [DllImport(Library)] internal static extern void rb_gc_register_mark_object(RubyValue obj);

    internal static RubyValue Object => *(RubyValue*)NativeLibrary.GetExport(NativeLibrary.Load(Library), "rb_cObject");
}
