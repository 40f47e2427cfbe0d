/*
 * Registers the log source provider and lets every component take a plain ILogSource, named after
 * the component's type.
 */
using Autofac;
using Autofac.Core;
using Autofac.Core.Registration;
using Autofac.Core.Resolving.Pipeline;

namespace Chaos.Diagnostics;

public class DiagnosticModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<LogSourceProvider>()
               .As<ILogSourceProvider>()
               .IfNotRegistered(typeof(ILogSourceProvider))
               .SingleInstance();

        builder.Register(context => context.Resolve<ILogSourceProvider>().Create("Chaos"))
               .As<ILogSource>();
    }

    protected override void AttachToComponentRegistration(IComponentRegistryBuilder componentRegistry, IComponentRegistration registration)
    {
        var name = registration.Activator.LimitType.FullName ?? registration.Activator.LimitType.Name;

        registration.PipelineBuilding += (_, pipeline) =>
            pipeline.Use(PipelinePhase.ParameterSelection, (context, next) =>
            {
                context.ChangeParameters(context.Parameters.Append(new ResolvedParameter(
                    (parameter, _) => parameter.ParameterType == typeof(ILogSource),
                    (_, services) => services.Resolve<ILogSourceProvider>().Create(name))));
                next(context);
            });
    }
}
