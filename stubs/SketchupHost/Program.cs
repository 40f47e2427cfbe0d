// Stand-in for the CAD host program: initialises Ruby on its main thread, loads the host's Ruby
// API stand-in and the plug-in's loader, loads the plug-in's extension (which starts the plug-in
// through the native loader stand-in, with the renderer stand-in as its viewport), runs the given
// Ruby steps script (what a user does: clicks, model edits), then lets the host's timers and the
// work posted to its thread run for the given seconds (default 0), and prints what the plug-in
// built and what the renderer received (with the last world, as text).
using System.Globalization;
using Eltador.Ruby;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using Eltador.Sketchup.SketchupApi.Sketchup;

RubyVm.Initialize();
ISketchup host = new Sketchup();
Console.WriteLine($"{host.Version} ({host.CalenderVersionNumber}), active model: {(host.ActiveModel != null ? "open" : "none")}");
PluginLoader.Define();
RubyApi.rb_eval_string("Eltador::EXTENSION.load");
Console.WriteLine((string)RubyApi.rb_eval_string(
    "\"plug-in #{Sketchup.extensions['Eltador For SketchUp'].version}; toolbar: \" + UI.toolbars.map { |t| \"#{t.name} (#{t.items.compact.map(&:menu_text).join(', ')})\" }.join('; ')"));

var seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 0;
if (args.Length > 1)
{
    RubyApi.rb_eval_string(File.ReadAllText(args[1]));
}
if (args.Contains("--live-link"))
{
    // What the live-link command (in the toolbar on Windows only) calls.
    _ = ((Eltador.Sketchup.Plugin.RenderingSync.SketchupRenderingSync)PluginLoader.Plugin!.Cad.RenderingSync).RequestStartEnvisionLiveLinkAsync();
}
for (var elapsed = 0.0; elapsed <= seconds; elapsed += 0.05)
{
    RubyApi.rb_eval_string("SketchupHost.advance(0.05)");
    RubyVm.RunPending();
    Thread.Sleep(seconds > 0 ? 50 : 0);
}

var renderer = PluginLoader.Renderer;
Console.WriteLine($"messages: {(string)RubyApi.rb_eval_string("UI.messages.join(' | ')")}");
Console.WriteLine($"renderer: {renderer.Worlds.Count} world(s), progress {string.Join(", ", renderer.Progress.Select(p => p.Percent))}, " +
    $"camera {renderer.Camera?.GetType().Name ?? "none"}, live updates {renderer.AreLiveUpdatesRequested?.ToString() ?? "unchanged"}, camera sync {renderer.IsCameraSyncEnabled}");
renderer.WriteWorld(Console.Out);
