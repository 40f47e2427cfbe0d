/*
 * A Ruby VALUE: one machine word, compared by identity. The conversions follow the Ruby C API
 * macros (INT2NUM, DBL2NUM, RTEST, NUM2INT, NUM2DBL, StringValue); those that can raise in Ruby
 * go through RubyApi's protected call and throw RubyException instead.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Eltador.Ruby;

[StructLayout(LayoutKind.Sequential)]
public readonly unsafe struct RubyValue : IEquatable<RubyValue>
{
    private readonly nint _value;

    private RubyValue(nint value) => _value = value;

    public static RubyValue False => new(0x00);
    public static RubyValue Nil => new(0x08);
    public static RubyValue True => new(0x14);

    private bool IsFixnum => (_value & 1) == 1;
    private bool IsFlonum => (_value & 3) == 2;

    public static bool operator ==(RubyValue a, RubyValue b) => a._value == b._value;
    public static bool operator !=(RubyValue a, RubyValue b) => a._value != b._value;
    public bool Equals(RubyValue other) => _value == other._value;
    public override bool Equals(object? obj) => obj is RubyValue other && Equals(other);
    public override int GetHashCode() => _value.GetHashCode();

    public static implicit operator RubyValue(bool value) => value ? True : False;
    public static implicit operator RubyValue(int value) => new(((nint)value << 1) | 1);
    public static implicit operator RubyValue(long value) => Native.rb_ll2inum(value);
    public static implicit operator RubyValue(double value) => Native.rb_float_new(value);

    /// <summary>A UTF-8 String; null gives nil.</summary>
    public static implicit operator RubyValue(string? value)
    {
        if (value is null)
        {
            return Nil;
        }
        var bytes = Encoding.UTF8.GetBytes(value);
        fixed (byte* ptr = bytes)
        {
            return Native.rb_utf8_str_new(ptr, bytes.Length);
        }
    }

    /// <summary>RTEST: everything but false and nil is true.</summary>
    public static implicit operator bool(RubyValue value) => (value._value & ~Nil._value) != 0;

    public static implicit operator int(RubyValue value) => checked((int)(long)value);

    public static implicit operator long(RubyValue value)
    {
        var integer = value.IsFixnum ? value : RubyApi.Kernel("Integer", value);
        if (integer.IsFixnum)
        {
            return integer._value >> 1;
        }
        // rb_num2ll would raise for more than 64 bits.
        if ((int)RubyApi.rb_funcallv(integer, "bit_length") > 63)
        {
            throw new OverflowException($"{integer} does not fit in 64 bits");
        }
        return Native.rb_num2ll(integer);
    }

    public static implicit operator double(RubyValue value)
    {
        if (value.IsFixnum)
        {
            return value._value >> 1;
        }
        return Native.rb_num2dbl(value.IsFlonum ? value : RubyApi.Kernel("Float", value));
    }

    /// <summary>The text of a String (String(value) for others); nil gives null.</summary>
    public static implicit operator string?(RubyValue value)
    {
        if (value == Nil)
        {
            return null;
        }
        var str = RubyApi.Kernel("String", value);
        return Encoding.UTF8.GetString(Bytes(str));
    }

    /// <summary>The elements of an Array (to_a for other values).</summary>
    public static explicit operator RubyValue[](RubyValue value)
    {
        var array = RubyApi.Kernel("Array", value);
        var result = new RubyValue[(int)RubyApi.rb_funcallv(array, "size")];
        for (var i = 0; i < result.Length; i++)
        {
            result[i] = Native.rb_ary_entry(array, i);
        }
        return result;
    }

    /// <summary>The raw word, for the data pointer handed to a callback.</summary>
    public static explicit operator nint(RubyValue value) => value._value;

    public static RubyValue FromPointer(nint pointer) => new(pointer);

    public static T FromGCHandle<T>(RubyValue data) => (T)GCHandle.FromIntPtr(data._value).Target!;

    public static RubyValue CreateArray(params RubyValue[] values)
    {
        var array = Native.rb_ary_new_capa(values.Length);
        foreach (var value in values)
        {
            Native.rb_ary_push(array, value);
        }
        return array;
    }

    /// <summary>Each element goes into the array as soon as it is made: Ruby's GC does not see the managed heap.</summary>
    public static RubyValue CreateArray<T>(T[] values, Func<T, RubyValue> convert)
    {
        var array = Native.rb_ary_new_capa(values.Length);
        foreach (var value in values)
        {
            Native.rb_ary_push(array, convert(value));
        }
        return array;
    }

    public RubyValue GetRubyClass() => Native.rb_obj_class(this);

    /// <summary>The bytes of a String as they are, whatever its encoding.</summary>
    public byte[] AsRawByteString() => Bytes(RubyApi.Kernel("String", this));

    /// <summary>A binary (ASCII-8BIT) String of the bytes.</summary>
    public static RubyValue CreateRawByteString(ReadOnlySpan<byte> bytes)
    {
        fixed (byte* ptr = bytes)
        {
            return Native.rb_str_new(ptr, bytes.Length);
        }
    }

    private static byte[] Bytes(RubyValue str)
    {
        var length = (int)RubyApi.rb_funcallv(str, "bytesize");
        return new ReadOnlySpan<byte>(Native.rb_string_value_ptr(&str), length).ToArray();
    }

    /// <summary>The inspect text, e.g. #&lt;Sketchup::Face:0x...&gt;.</summary>
    public override string ToString() => RubyApi.rb_funcallv(this, "inspect");
}
