/*
 * Turns a user configuration into MSBuild project XML and checks its shape. Flags with a
 * compile-time name go into one semicolon-joined include list and get one property each, while
 * runtime-only flags are left out. A configuration with no such flags gives a bare Project
 * element.
 */
using System.Xml.Linq;
using Eltador.FeatureFlags.Serialization;

namespace Eltador.FeatureFlags.Serialization.Tests;

public class MSBuildPropsGeneratorTests
{
    [Fact]
    public void CompileTimeFlagsBecomeIncludeListAndOnePropertyEach()
    {
        var configuration = new UserConfiguration
        {
            FeatureFlags =
            {
                new FeatureFlag { Id = Guid.NewGuid(), Name = "a", CompileTimeFlag = "A" },
                new FeatureFlag { Id = Guid.NewGuid(), Name = "runtime", CompileTimeFlag = null!, RendererConfigurationVariable = "r" },
                new FeatureFlag { Id = Guid.NewGuid(), Name = "b", CompileTimeFlag = "B" },
            }
        };

        var project = XElement.Parse(MSBuildPropsGenerator.Generate(configuration));

        // Flag "runtime" has a null compile-time name, so only A and B appear, joined in list
        // order.
        Assert.Equal("A;B", project.Element("ItemGroup")!.Element("CompileTimeFeature")!.Attribute("Include")!.Value);
        var properties = project.Element("PropertyGroup")!;
        Assert.Equal("FeatureFlagProperties", properties.Attribute("Label")!.Value);
        // Property names are the compile-time names themselves, in the configuration's order.
        Assert.Equal(new[] { "A", "B" }, properties.Elements().Select(e => e.Name.LocalName));
        Assert.All(properties.Elements(), e => Assert.Equal("true", e.Value));
    }

    [Fact]
    public void NoCompileTimeFlagsGiveAnEmptyProjectElement()
    {
        var xml = MSBuildPropsGenerator.Generate(new UserConfiguration());

        var project = XElement.Parse(xml);
        Assert.Equal("Project", project.Name.LocalName);
        Assert.False(project.HasElements);
    }
}
