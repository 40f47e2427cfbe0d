/*
 * The base of every managed wrapper of a Ruby object. Two wrappers are equal when they wrap the
 * same Ruby object.
 */
namespace Eltador.Ruby;

public interface IRubyInstance
{
    RubyValue Value { get; }
}

public abstract class RubyInstance(RubyValue value) : IRubyInstance
{
    public RubyValue Value { get; protected set; } = value;

    public override bool Equals(object? obj) => obj is IRubyInstance other && other.Value == Value;

    public override int GetHashCode() => Value.GetHashCode();

    public override string ToString() => Value.ToString();
}
