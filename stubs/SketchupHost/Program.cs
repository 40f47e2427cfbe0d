// Stand-in for the CAD host program: initialises Ruby on its main thread, loads the host's Ruby
// API stand-in and the plug-in's loader, then hands control to .NET through the host API
// wrappers and lets the host's timers run for the given seconds (default 0).
using Eltador.Sketchup.Host;
using Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using Eltador.Sketchup.SketchupApi.Sketchup;

RubyVm.Initialize();
ISketchup host = new Sketchup();
Console.WriteLine($"{host.Version} ({host.CalenderVersionNumber}), active model: {(host.ActiveModel != null ? "open" : "none")}");
var seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 0;
Eltador.Ruby.RubyApi.rb_eval_string($"SketchupHost.advance({seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)})");
