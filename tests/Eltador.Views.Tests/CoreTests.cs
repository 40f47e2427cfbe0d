using Autofac;
using Avalonia.Headless.XUnit;
using Eltador.EltadorSettings;

namespace Eltador.Views.Tests;

/// <summary>The root services of the views.</summary>
public class CoreTests
{
    [AvaloniaFact]
    public async Task TheBundledSkyboxIsExtractedWithItsSettings()
    {
        await using var views = await TestViews.StartAsync();
        var settings = views.Container.Resolve<SkyboxProvider>().GetSkyboxSettings(SkyboxProvider.Skybox.WoodenLoungeBW);

        var skybox = Assert.IsType<Setting.SkyboxFile>(settings[^1]);
        Assert.EndsWith("WoodenLoungeBW.hdr", skybox.Value);
        Assert.StartsWith("#?RADIANCE", File.ReadAllText(skybox.Value));
        Assert.Empty(views.Container.Resolve<SkyboxProvider>().GetSkyboxSettings(SkyboxProvider.Skybox.None));
    }
}
