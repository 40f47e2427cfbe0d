/*
 * Describes the running SketchUp host to the rest of the program: its brand, its parsed version
 * and its main window handle. It can also write the plugin's version back into the host's
 * extension list.
 */
using System;
using System.Threading.Tasks;
using Eltador.Cad;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin;

public sealed class SketchupEnvironment : CadEnvironment
{
    private readonly nint _hostWindowHandle;

    public override HostCad HostCad => HostCad.SketchUp;

    public override string HostBrandName => Constants.Sketchup.BrandName;

    public override CadVersion SemanticHostVersion { get; }

    public SketchupEnvironment(
        ICadDispatcher dispatcher,
        ILogger logger,
        WindowHandles windowHandles,
        ISketchup sketchup)
        : base(dispatcher, logger)
    {
        SemanticHostVersion = SketchupCadVersionParser.ParseSketchupVersion(sketchup.Version);
        // The handle is copied once here, so later changes to
        // WindowHandles.ProcessMainWindowHandle are not seen by GetHostWindowHandle.
        _hostWindowHandle = windowHandles.ProcessMainWindowHandle;
    }

    public override nint GetHostWindowHandle()
    {
        return _hostWindowHandle;
    }

    public override async Task SetEltadorVersionAsync(string version)
    {
        await Dispatcher.InvokeAsync(() =>
        {
            // Through the dispatcher, this runs the Ruby equivalent of
            // Sketchup.extensions["Eltador For SketchUp"].version = version, looking the
            // extension up by that exact name.
            RubyApi.rb_funcallv(
                RubyApi.rb_funcallv(
                    RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "Sketchup"), "extensions"),
                    "[]",
                    "Eltador For SketchUp"),
                "version=",
                version);
        });
    }
}
