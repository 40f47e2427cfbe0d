using Eltador.Bootstrapping;
using Eltador.Cad.Documents;
using Eltador.Cad.Views;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class RegistrationTests
{
    [Fact]
    public void One_object_answers_the_generic_and_the_host_specific_interface_and_its_own_type()
    {
        Assert.Same(PluginHost.Get<ICadDocuments>(), PluginHost.Get<ISketchupDocuments>());
        Assert.Same(PluginHost.Get<ICadViews>(), PluginHost.Get<ISketchupViews>());
        Assert.Same(PluginHost.Get<ISketchupViews>(), PluginHost.Get<SketchupViews>());
        Assert.Same(PluginHost.Get<ISketchupCustomObjects>(), PluginHost.Get<ISketchupCustomObjectToolConnector>());
        Assert.Same(PluginHost.Plugin.Cad.Materials, PluginHost.Get<SketchupMaterials>());
    }

    [Fact]
    public void Resolve_builds_an_unregistered_type_with_the_overrides_a_null_one_included()
    {
        var material = PluginHost.Run(() =>
        {
            var model = PluginHost.Get<ISketchup>().ActiveModel!;
            return PluginHost.Plugin.Services.Resolve<SketchupMaterial>(
                DependencyOverride.Create<SketchupDocument>(null!), DependencyOverride.Create(model.Materials.Add("Stone")));
        });

        Assert.Equal("Stone", material.Name);
        Assert.Null(material.Document);
    }
}
