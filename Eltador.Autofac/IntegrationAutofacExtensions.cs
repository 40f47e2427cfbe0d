using Autofac;
using Autofac.Builder;

namespace Eltador.Integration.Common;

/// <summary>Registrations the modules of the product make per operating system.</summary>
public static class IntegrationAutofacExtensions
{
    /// <summary>Registers <paramref name="type"/> on Windows only; elsewhere the container leaves it out.</summary>
    public static IRegistrationBuilder<object, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterTypeForWindows(this ContainerBuilder builder, Type type) =>
        builder.RegisterType(type).OnlyIf(_ => OperatingSystem.IsWindows());

    /// <summary>
    /// Registers <paramref name="windowsType"/> on Windows and <paramref name="macOSType"/> on macOS, the two
    /// systems the product supports; on any other the container leaves the registration out.
    /// </summary>
    public static IRegistrationBuilder<object, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterTypeForSupportedOS(this ContainerBuilder builder, Type windowsType, Type macOSType) =>
        builder.RegisterType(OperatingSystem.IsWindows() ? windowsType : macOSType)
            .OnlyIf(_ => OperatingSystem.IsWindows() || OperatingSystem.IsMacOS());

    /// <summary>Registers the component as itself and as every interface it implements.</summary>
    public static IRegistrationBuilder<TLimit, TActivatorData, SingleRegistrationStyle> AsSelfAndImplementedInterfaces<TLimit, TActivatorData>(this IRegistrationBuilder<TLimit, TActivatorData, SingleRegistrationStyle> registration)
        where TActivatorData : IConcreteActivatorData =>
        registration.AsSelf().AsImplementedInterfaces();
}
