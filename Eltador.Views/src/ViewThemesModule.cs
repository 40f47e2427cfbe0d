/*
 * Registers a singleton SkyboxProvider and the view-theme resource dictionary in Autofac, then
 * merges those resources and the saved theme variant into the Avalonia application. InjectThemes
 * is reached from the container's build callback when an Application already exists, and from
 * WithInjectedResourcesFrom when the app is set up later.
 */
using System;
using System.Linq;
using Autofac;
using Autofac.Core;
using Avalonia;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;
using Eltador.EltadorSettings;
using Eltador.Settings.Styling;

namespace Eltador.Views;

public sealed class ViewThemesModule : Module
{
    /// <inheritdoc />
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<SkyboxProvider>().SingleInstance();

        builder.RegisterInstance(new ResourceInclude((Uri?)null) { Source = new Uri("avares://Eltador.Views/Themes.axaml") });

        builder.RegisterBuildCallback(
            s => {
                if (Avalonia.Application.Current != null) {
                    InjectThemes(Avalonia.Application.Current, s);
                }
            });
    }

    internal static void InjectThemes(Avalonia.Application app, IComponentContext context)
    {
        ResourceInclude[]? resources = context.ResolveOptional<ResourceInclude[]>();
        if (resources != null) {
            // Except skips dictionaries that are already merged, so running both paths adds each
            // registered ResourceInclude only once.
            foreach (IResourceProvider res in resources.Except(app.Resources.MergedDictionaries)) {
                app.Resources.MergedDictionaries.Add(res);
            }
        }

        var settingsData = context.ResolveOptional<ISettingsDataProvider>();
        if (settingsData != null) {
            ISetting<Setting.Theme> themeSetting = settingsData.CurrentSettingsData.GetSetting<Setting.Theme>();
            // Only ThemeOption.Dark selects the dark variant; every other value gives Light.
            app.RequestedThemeVariant = themeSetting.Value.Value == ThemeOption.Dark ? ThemeVariant.Dark : ThemeVariant.Light;
        }
    }
}
