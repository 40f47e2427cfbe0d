using Autofac;

namespace Eltador;

public static class ComponentContextExtensions
{
    /// <summary>Resolves a service into a variable, so that a readonly field can be filled from a container.</summary>
    public static T Resolve<T>(this IComponentContext context, out T instance) where T : notnull =>
        instance = context.Resolve<T>();

    /// <summary>Resolves a service into a variable when it is registered; otherwise the variable keeps its value.</summary>
    public static void ResolveOptional<T>(this IComponentContext context, ref T? instance) where T : class =>
        instance = context.ResolveOptional<T>() ?? instance;
}
