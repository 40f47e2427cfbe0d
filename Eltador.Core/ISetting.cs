namespace Eltador.EltadorSettings;

public interface ISetting<out T>
{
    T Value { get; }
}
