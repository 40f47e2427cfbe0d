using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Eltador.Bootstrapping;

public static class ServiceProviderExtensions
{
    /// <summary>
    /// Resolves T: a registered T as registered when nothing is overridden; otherwise, and for a
    /// concrete type that is not registered, a new T through its longest public constructor, whose
    /// parameters take the override of their type (null included), else the registered service, else
    /// their default value.
    /// </summary>
    public static T Resolve<T>(this IServiceProvider provider, params DependencyOverride[] overrides)
    {
        if (overrides.Length == 0 && provider.GetService(typeof(T)) is T registered)
        {
            return registered;
        }
        var constructor = typeof(T).GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
            ?? throw new InvalidOperationException($"{typeof(T)} has no public constructor");
        var arguments = constructor.GetParameters().Select(parameter => Argument(provider, parameter, overrides)).ToArray();
        return (T)constructor.Invoke(arguments);
    }

    private static object? Argument(IServiceProvider provider, ParameterInfo parameter, DependencyOverride[] overrides)
    {
        var match = overrides.FirstOrDefault(o => parameter.ParameterType.IsAssignableFrom(o.Type));
        if (match != null)
        {
            return match.Value;
        }
        var service = provider.GetService(parameter.ParameterType);
        if (service != null)
        {
            return service;
        }
        if (parameter.HasDefaultValue)
        {
            return parameter.DefaultValue;
        }
        return ActivatorUtilities.CreateInstance(provider, parameter.ParameterType);
    }
}
