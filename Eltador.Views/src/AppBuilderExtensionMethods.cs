/*
 * Hooks Avalonia's after-setup step to merge container-resolved resources and the saved theme
 * variant into the application.
 */
using Autofac;
using Avalonia;

namespace Eltador.Views;

public static class AppBuilderExtensionMethods
{
    public static AppBuilder WithInjectedResourcesFrom(this AppBuilder appBuilder, IComponentContext context)
    {
        return appBuilder.AfterSetup(builder => ViewThemesModule.InjectThemes(builder.Instance!, context));
    }
}
