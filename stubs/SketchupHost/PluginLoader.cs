// Stand-in for the plug-in's native loader library: the Ruby class Eltador::Native whose
// startPlugin the plug-in's Ruby loader calls, starting the plug-in's .NET part on the host's
// thread with the renderer stand-in as the renderer's viewport.
using System.Runtime.InteropServices;
using Eltador.Cad.RenderingSync;
using Eltador.Core.Logging;
using Eltador.Gui;
using Eltador.Renderer.StandIn;
using Eltador.Ruby;
using Eltador.Sketchup.Plugin;
using Microsoft.Extensions.DependencyInjection;

namespace Eltador.Sketchup.Host;

public static class PluginLoader
{
    /// <summary>The renderer the plug-in pushes to.</summary>
    public static RecordingViewport Renderer { get; } = new();

    /// <summary>The started plug-in (null before the loader ran or when the start failed).</summary>
    public static SketchupPlugin? Plugin { get; private set; }

    /// <summary>The plug-in's UI (null without a display).</summary>
    public static GuiHost? Gui { get; private set; }

    /// <summary>Why the start failed.</summary>
    public static Exception? StartError { get; private set; }

    /// <summary>Defines Eltador::Native; call on the Ruby thread before the extension loads.</summary>
    public static void Define()
    {
        var eltador = RubyApi.rb_define_module("Eltador");
        var native = RubyCallbacks.DefineClass(typeof(PluginLoader));
        RubyApi.rb_funcallv(eltador, "const_set", "Native", native);
    }

    [UnmanagedCallersOnly]
    private static RubyValue StartPlugin(RubyValue self)
    {
        try
        {
            Plugin = SketchupPlugin.Start(registerOutside: services => services.AddSingleton<ILiveViewport>(Renderer));
            if (GuiHost.HasDisplay)
            {
                Gui = GuiHost.Start(Plugin.Cad, Plugin.Services.GetRequiredService<ILogger>(),
                    Plugin.Services.GetRequiredService<Eltador.Sketchup.Plugin.CustomObjects.ISketchupCustomObjects>(),
                    Plugin.Services.GetRequiredService<Eltador.Cad.Remote.ICadConsumer>() as Eltador.Cad.Remote.RemoteCadConsumer);
                // The renderer holds the views' scene: its latest world is the scene's flat world.
                var scene = Autofac.ResolutionExtensions.Resolve<Eltador.ViewModels.EltadorScene>(Gui.Container);
                Renderer.Received += (_, call) => { if (call is "InitializeContext" or "SetWorld") scene.FlatWorldHandle = Renderer.Worlds[^1]; };
                // The renderer has one camera: the views read the one the live session last sent.
                var camera = Autofac.ResolutionExtensions.Resolve<Eltador.RendererApi.StandIn.RendererCamera>(Gui.Container);
                Renderer.Received += (_, call) => { if (call is "InitializeContext" or "SetCamera" && Renderer.Camera is { } sent) camera.SetCamera(sent); };
            }
            return RubyValue.True;
        }
        catch (Exception ex)
        {
            StartError = ex;
            Console.Error.WriteLine($"The plug-in failed to start: {ex}");
            return RubyValue.False;
        }
    }
}
