namespace Eltador.Bootstrapping;

/// <summary>A value handed to the constructor parameter of its type instead of a registered service.</summary>
public sealed record DependencyOverride(Type Type, object? Value)
{
    /// <summary>An override for parameters of type T; a null value is handed on as null.</summary>
    public static DependencyOverride Create<T>(T value) => new(typeof(T), value);
}
