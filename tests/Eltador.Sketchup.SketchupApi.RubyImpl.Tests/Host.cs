using Eltador.Ruby;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.SketchupApi.Sketchup;
using RubySketchup = Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

/// <summary>Runs test code on the Ruby VM's thread, each test on a new model of the host stand-in.</summary>
internal static class Host
{
    public static void Run(Action<ISketchup, IModel> test) => RubyVm.Invoke(() =>
    {
        RubyApi.rb_eval_string("Sketchup.file_new");
        ISketchup sketchup = new RubySketchup();
        test(sketchup, sketchup.ActiveModel!);
    });

    public static RubyValue Eval(string code) => RubyApi.rb_eval_string(code);
}
