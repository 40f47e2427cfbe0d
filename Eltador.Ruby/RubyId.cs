/*
 * A Ruby ID (an interned method or constant name). As a RubyValue it is the Symbol.
 */
using System.Text;

namespace Eltador.Ruby;

public readonly unsafe struct RubyId
{
    internal readonly nint Id;

    public RubyId(string name)
    {
        var bytes = Encoding.UTF8.GetBytes(name);
        fixed (byte* ptr = bytes)
        {
            Id = Native.rb_intern2(ptr, bytes.Length);
        }
    }

    public static RubyId GetIdByString(string name) => new(name);

    public static implicit operator RubyId(string name) => new(name);

    public static implicit operator RubyValue(RubyId id) => Native.rb_id2sym(id.Id);
}
