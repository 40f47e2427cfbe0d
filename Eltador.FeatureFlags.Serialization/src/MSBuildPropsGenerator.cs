/*
 * Turns the compile-time flags of a configuration into MSBuild project XML with an item list and
 * one true property per flag.
 */
using System.Linq;
using System.Xml.Linq;

namespace Eltador.FeatureFlags.Serialization;

public static class MSBuildPropsGenerator
{
    public static string Generate(UserConfiguration configuration)
    {
        // Deferred query: Any, Join and Select below each re-run it.
        var compileTimeFlags = configuration.FeatureFlags
            .Where(f => !string.IsNullOrEmpty(f.CompileTimeFlag))
            .Select(f => f.CompileTimeFlag);

        var document = new XDocument();

        // With no flags, a bare Project element still yields a loadable file.
        if (!compileTimeFlags.Any())
        {
            document.Add(new XElement("Project"));
        }
        else
        {
            // Flags "A" and "B" give Include="A;B" plus properties A and B set to true.
            var featureFlagsProject = new XElement("Project",
                new XElement("ItemGroup",
                    new XElement("CompileTimeFeature",
                        new XAttribute("Include", string.Join(";", compileTimeFlags))
                    )),
                new XElement("PropertyGroup",
                    new XAttribute("Label", "FeatureFlagProperties"),
                    compileTimeFlags.Select(flag => new XElement(flag, true))));
            document.Add(featureFlagsProject);
        }


        return document.ToString();
    }
}
