// Stand-in for the plug-in's native loader library: the Ruby class Eltador::Native whose
// startPlugin the plug-in's Ruby loader calls, starting the plug-in's .NET part on the host's
// thread with the renderer stand-in as the renderer's viewport. Its readImage and writeImage
// decode and encode the host stand-in's PNG and JPEG image files (ruby/sketchup_settings.rb).
using System.Runtime.InteropServices;
using Eltador.Cad.RenderingSync;
using Eltador.Core.Logging;
using Eltador.Gui;
using Eltador.Renderer.StandIn;
using Eltador.Ruby;
using Eltador.Sketchup.Plugin;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;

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
                JoinRenderer(Gui.Container);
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

    /// <summary>
    /// A PNG or JPEG file as the host's image representation holds it: [width, height, pixels],
    /// the pixels 32-bit BGRA in rows from the bottom up; nil for a file of another kind.
    /// </summary>
    [UnmanagedCallersOnly]
    private static RubyValue ReadImage(RubyValue self, RubyValue path)
    {
        try
        {
            using var codec = SKCodec.Create((string)path!);
            if (codec?.EncodedFormat is not (SKEncodedImageFormat.Png or SKEncodedImageFormat.Jpeg))
            {
                return RubyValue.Nil;
            }
            using var bitmap = SKBitmap.Decode(codec, codec.Info.WithColorType(SKColorType.Bgra8888).WithAlphaType(SKAlphaType.Unpremul));
            var stride = bitmap.Width * 4;
            var pixels = bitmap.Bytes;
            var rows = new byte[stride * bitmap.Height];
            for (var row = 0; row < bitmap.Height; row++)
            {
                Array.Copy(pixels, row * bitmap.RowBytes, rows, (bitmap.Height - 1 - row) * stride, stride);
            }
            return RubyValue.CreateArray(bitmap.Width, bitmap.Height, RubyValue.CreateRawByteString(rows));
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    /// <summary>
    /// Writes the host's pixels (BGR or BGRA rows from the bottom up, each followed by the padding)
    /// as a PNG file, or a JPEG file for another extension; true when written.
    /// </summary>
    [UnmanagedCallersOnly]
    private static RubyValue WriteImage(RubyValue self, RubyValue path, RubyValue width, RubyValue height, RubyValue bitsPerPixel, RubyValue rowPadding, RubyValue data)
    {
        try
        {
            var file = (string)path!;
            int w = width, h = height, bytesPerPixel = (int)bitsPerPixel / 8;
            var stride = w * bytesPerPixel + (int)rowPadding;
            var source = data.AsRawByteString();
            var pixels = new byte[w * h * 4];
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    var from = (h - 1 - y) * stride + x * bytesPerPixel;
                    var to = (y * w + x) * 4;
                    source.AsSpan(from, 3).CopyTo(pixels.AsSpan(to));
                    pixels[to + 3] = bytesPerPixel == 4 ? source[from + 3] : (byte)255;
                }
            }
            using var bitmap = new SKBitmap(new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            Marshal.Copy(pixels, 0, bitmap.GetPixels(), pixels.Length);
            var format = Path.GetExtension(file).Equals(".png", StringComparison.OrdinalIgnoreCase) ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
            using var encoded = bitmap.Encode(format, 95);
            File.WriteAllBytes(file, encoded.ToArray());
            return RubyValue.True;
        }
        catch (Exception ex)
        {
            return ex.RecoverFromException();
        }
    }

    /// <summary>
    /// Joins the views to the renderer: the renderer holds the views' scene (its latest world is the
    /// scene's flat world, and a world the views hand the scene goes to the renderer in the live
    /// session), and it has one camera (the views read the one the live session last sent). Disposing
    /// the result parts them.
    /// </summary>
    public static IDisposable JoinRenderer(Autofac.IContainer gui)
    {
        var scene = Autofac.ResolutionExtensions.Resolve<Eltador.ViewModels.EltadorScene>(gui);
        var camera = Autofac.ResolutionExtensions.Resolve<Eltador.RendererApi.StandIn.RendererCamera>(gui);
        EventHandler<string> received = (_, call) =>
        {
            if (call is "InitializeContext" or "SetWorld")
            {
                scene.FlatWorldHandle = Renderer.Worlds[^1];
            }
            if (call is "InitializeContext" or "SetCamera" && Renderer.Camera is { } sent)
            {
                camera.SetCamera(sent);
            }
        };
        System.ComponentModel.PropertyChangedEventHandler handed = (_, e) =>
        {
            if (e.PropertyName == nameof(scene.FlatWorldHandle) && scene.FlatWorldHandle is { } world
                && world != Renderer.Worlds.LastOrDefault() && Renderer.EventQueue is { } queue)
            {
                Renderer.SetWorld(queue, world);
            }
        };
        Renderer.Received += received;
        scene.PropertyChanged += handed;
        return new Parting(() =>
        {
            Renderer.Received -= received;
            scene.PropertyChanged -= handed;
        });
    }

    private sealed class Parting(Action part) : IDisposable
    {
        public void Dispose() => part();
    }
}
