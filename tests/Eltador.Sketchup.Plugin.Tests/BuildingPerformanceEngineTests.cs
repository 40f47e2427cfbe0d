using Eltador.BuildingPerformance;
using Eltador.BuildingPerformance.StandIn;
using Eltador.Localization;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.SiteContext;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>The analysis engine stand-in on the world the plug-in exports from the host's model.</summary>
[Collection("Host")]
public class BuildingPerformanceEngineTests
{
    [Fact]
    public void A_group_of_the_host_model_with_a_floor_and_a_ceiling_is_a_room_the_engine_analyses()
    {
        // 200 x 160 inches, 120 inches high: 5.08 m x 4.064 m, 3.048 m.
        PluginHost.Eval("""
            Sketchup.file_new
            g = Sketchup.active_model.entities.add_group
            g.entities.add_face([0, 0, 0], [200, 0, 0], [200, 160, 0], [0, 160, 0])
            g.entities.add_face([0, 0, 120], [200, 0, 120], [200, 160, 120], [0, 160, 120])
            """);
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        PluginHost.Click(Commands.Start_Title);
        try
        {
            var engine = new BuildingPerformanceEngine(() => PluginLoader.Renderer.Worlds[^1]);
            engine.StartAnalysis(new BuildingPerformanceSettings(new GeoLocationAddress(new GeoLocation(48.2m, 16.4m), null), BuildingType.SingleFamily, 2015, null));

            var room = Assert.Single(engine.LastRoomDetection!.Value.Rooms);
            Assert.Equal(5.08 * 4.064, room.FloorArea, 6);
            Assert.Equal(5.08 * 4.064 * 3.048, room.Volume, 6);
            // In a home a room is a living room: lighting 5 W/m² for 16 h a day.
            Assert.Equal(5 * room.FloorArea * 16 * 365 / 1000, engine.LastResult!.Value.Model.LightingEnergy, 6);
        }
        finally
        {
            PluginHost.Run(() => provider.CurrentState.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
        }
    }
}
