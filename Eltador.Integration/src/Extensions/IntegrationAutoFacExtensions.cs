/*
 * Lets a container builder be flagged as a test environment by adding a key to its component
 * registry properties. Module and component registrations can then be made conditional on that
 * flag being absent. The flag has to be set on the same builder before those conditions are
 * checked.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Core.Registration;

namespace Eltador.Integration.Extensions;

public static class IntegrationAutoFacExtensions
{
    private const string TestEnvironment = "__eltador.TestEnvironment";

    public static void MarkAsTestEnvironment( this ContainerBuilder builder )
    {
        // TryAdd makes repeated calls harmless, and the stored value is null because only the
        // key's presence is ever tested.
        builder.ComponentRegistryBuilder.Properties.TryAdd( TestEnvironment, null );
    }

    /// <summary>
    /// Only executes if NOT a test environment.
    /// </summary>
    public static IModuleRegistrar IfNotTestEnvironment( this IModuleRegistrar registrar )
    {
        return registrar.OnlyIf( IsNotTestEnvironment );
    }
    
    /// <summary>
    /// Only executes if NOT a test environment.
    /// </summary>
    public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> IfNotTestEnvironment<TLimit, TActivatorData, TStyle>( this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration )
    {
        return registration.OnlyIf( IsNotTestEnvironment );
    }

    private static bool IsNotTestEnvironment( IComponentRegistryBuilder registry )
    {
        // Checks only for the key, so any value stored under it counts as a test environment.
        return !registry.Properties.ContainsKey( TestEnvironment );
    }
}
