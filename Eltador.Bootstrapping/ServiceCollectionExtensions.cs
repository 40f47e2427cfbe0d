/*
 * Registration helpers: a singleton stands behind its concrete type and every interface it is
 * registered for, so all of them get the same object; a type registered for an interface can also
 * be had by its concrete type.
 */
using Eltador.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Eltador.Bootstrapping;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection RegisterInterfaceAndTypeSingleton<TInterface, TType>(this IServiceCollection services)
        where TInterface : class
        where TType : class, TInterface
    {
        services.TryAddSingleton<TType>();
        return services.AddSingleton<TInterface>(provider => provider.GetRequiredService<TType>());
    }

    public static IServiceCollection RegisterType<TInterface, TType>(this IServiceCollection services)
        where TInterface : class
        where TType : class, TInterface
    {
        services.TryAddTransient<TType>();
        return services.AddTransient<TInterface, TType>();
    }

    public static IServiceCollection RegisterSingleton<TType>(this IServiceCollection services)
        where TType : class => services.AddSingleton<TType>();

    /// <summary>Registers Func&lt;T&gt;, which resolves a T on each call.</summary>
    public static IServiceCollection RegisterFunc<TType>(this IServiceCollection services)
        where TType : class => services.AddTransient<Func<TType>>(provider => () => provider.GetRequiredService<TType>());

    /// <summary>The dispatcher of the thread that first resolves it (the host's main thread).</summary>
    public static IServiceCollection RegisterOperatingSystemDispatcher(this IServiceCollection services)
    {
        services.TryAddSingleton<OperatingSystemDispatcher>();
        return services.AddSingleton<IOperatingSystemDispatcher>(provider => provider.GetRequiredService<OperatingSystemDispatcher>());
    }
}
