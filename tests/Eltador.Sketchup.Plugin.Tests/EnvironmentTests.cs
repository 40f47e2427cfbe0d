/*
 * Checks what the host environment reports about itself and the site location read from a model's
 * geolocation and geometry. It also checks the reader of the host's private preferences file for
 * automatic material enhancement, including picking up a rewritten file. Host values are read on
 * the host thread through PluginHost.Run.
 */
using Eltador.Cad;
using Eltador.Cad.SiteLocations;
using Eltador.Cad.Views;
using Eltador.Core.Logging;
using Eltador.FileSystem;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class EnvironmentTests
{
    [Fact]
    public void The_environment_names_the_host_and_the_start_writes_the_plug_ins_version_into_its_extension_list()
    {
        var environment = PluginHost.Plugin.Cad.Environment;

        Assert.Equal(HostCad.SketchUp, environment.HostCad);
        Assert.Equal("SketchUp", environment.HostBrandName);
        Assert.Equal("23.0.0", environment.SemanticHostVersion.ToSemanticString());
        // The informational version is the host's own version string, read on the host thread.
        Assert.Equal(PluginHost.Run(() => PluginHost.Get<ISketchup>().Version), environment.SemanticHostVersion.ToInformationalString());
        Assert.Equal("1.0.0", PluginHost.EvalString("Sketchup.extensions['Eltador For SketchUp'].version"));
    }

    [Fact]
    public async Task The_site_location_is_the_geolocation_with_the_lowest_visible_elevation_in_metres()
    {
        PluginHost.Eval("""
            Sketchup.file_new
            m = Sketchup.active_model
            m.shadow_info['Latitude'] = 47.5
            m.shadow_info['Longitude'] = 9.25
            m.entities.add_group.entities.add_face([0, 0, -100], [100, 0, -100], [100, 100, -100])
            terrain = m.layers.add('Location Terrain')
            low = m.entities.add_group
            low.entities.add_face([0, 0, -500], [100, 0, -500], [100, 100, -500])
            low.layer = terrain
            """);
        var document = PluginHost.Plugin.Cad.Documents.ActiveDocument!;

        // The expected -2.54 is the -100 face times 0.0254 per unit, so the deeper face on the
        // 'Location Terrain' layer is not counted.
        var location = await PluginHost.Plugin.Cad.SiteLocations.GetSiteLocationAsync(document);

        Assert.Equal(new GeoLocation(47.5, 9.25), location.GeoLocation);
        Assert.Equal(-2.54, location.Elevation, 6);
    }

    [Fact]
    public async Task The_site_location_of_a_model_without_geolocation_is_empty()
    {
        PluginHost.Eval("Sketchup.file_new");

        var location = await PluginHost.Plugin.Cad.SiteLocations.GetSiteLocationAsync(PluginHost.Plugin.Cad.Documents.ActiveDocument!);

        // Without latitude and longitude, the result is the default SiteLocation.
        Assert.Equal(new SiteLocation(), location);
    }

    [Fact]
    public async Task The_preferences_reader_reads_the_hosts_material_enhancement_and_follows_changes_of_the_file()
    {
        var dataHome = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        try
        {
            var sketchup = PluginHost.Get<ISketchup>();
            // The path is built from the data home, a SketchUp folder named with the calendar
            // version, and then PrivatePreferences.json.
            var directory = Path.Combine(dataHome, "SketchUp", $"SketchUp {PluginHost.Run(() => sketchup.CalenderVersionNumber)}", "SketchUp");
            Directory.CreateDirectory(directory);
            var file = Path.Combine(directory, "PrivatePreferences.json");
            File.WriteAllText(file, """{"This Computer Only": {"Preferences": {"MatPromoEnableRoughness": true, "MatPromoRoughnessFactor": 0.4}}}""");
            using var reader = PluginHost.Run(() => new SketchupPreferencesReader(sketchup, PluginHost.Get<IFileSystemProvider>(), PluginHost.Get<ILogger>()));

            // The four values are roughness on, metalness off, the roughness factor and no
            // metallic factor.
            Assert.Equal(new SketchupAutomaticEnhanceMaterialValues(true, false, 0.4, null), reader.GetSketchupAutomaticEnhanceMaterialValues());

            File.WriteAllText(file, """{"This Computer Only": {"Preferences": {"MatPromoEnableMetalness": true, "MatPromoMetallicFactor": 1.0}}}""");
            // Keys left out of the rewritten file read as false or null, so the earlier roughness
            // values are gone.
            var changed = new SketchupAutomaticEnhanceMaterialValues(false, true, null, 1.0);
            // Polls up to 100 times at 50 ms, about five seconds, for the reader to pick up the
            // rewrite.
            for (var i = 0; i < 100 && reader.GetSketchupAutomaticEnhanceMaterialValues() != changed; i++)
            {
                await Task.Delay(50);
            }
            Assert.Equal(changed, reader.GetSketchupAutomaticEnhanceMaterialValues());
        }
        finally
        {
            // Restores the variable and removes the directory so that later tests do not read this
            // data home.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(dataHome, true);
        }
    }
}
