using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class RubyLayerTests
{
    [Fact]
    public void ARubyErrorBecomesARubyExceptionAndTheVmGoesOn() => Host.Run((_, model) =>
    {
        var error = Assert.Throws<RubyException>(() => RubyApi.rb_funcallv(RubyValue.Nil, "no_such_method"));
        Assert.StartsWith("NoMethodError", error.Message);
        Assert.Throws<RubyException>(() => (int)RubyApi.rb_eval_string("'not a number'"));
        Assert.Throws<RubyException>(() => RubyApi.rb_eval_string("raise ArgumentError, 'bad'"));

        Assert.Equal(3, (int)RubyApi.rb_eval_string("1 + 2"));
    });

    [Fact]
    public void ManagedFaultsOnTheRubyThreadStayManagedExceptions() => Host.Run((_, _) =>
    {
        string? text = null;
        int zero = 0;
        Assert.Throws<NullReferenceException>(() => text!.Length);
        Assert.Throws<DivideByZeroException>(() => 1 / zero);

        Assert.Equal(2, (int)RubyApi.rb_eval_string("GC.start; 2"));
    });

    [Fact]
    public void ValuesConvertBothWays() => Host.Run((_, _) =>
    {
        Assert.Equal(long.MaxValue, (long)RubyApi.rb_eval_string("2**63 - 1"));
        Assert.Throws<OverflowException>(() => (long)RubyApi.rb_eval_string("2**64"));
        Assert.Equal(-5, (int)(RubyValue)(-5));
        Assert.Equal(0.1, (double)(RubyValue)0.1);
        Assert.Equal(1e300, (double)RubyApi.rb_eval_string("1e300"));
        Assert.Equal(4.0, (double)RubyApi.rb_eval_string("4"));
        Assert.Equal("äö", (string)(RubyValue)"äö");
        Assert.Null((string?)RubyValue.Nil);
        Assert.False((bool)RubyValue.Nil);
        Assert.True((bool)(RubyValue)0);
        Assert.Equal([1, 2], ((RubyValue[])RubyApi.rb_eval_string("[1, 2]")).Select(v => (int)v));
        Assert.Equal(RubyApi.rb_eval_string(":a"), (RubyValue)(RubyId)"a");
    });

    [Fact]
    public void AnEntityOfARubySubclassGetsTheNearestWrapper() => Host.Run((_, model) =>
    {
        Host.Eval("class DoorFace < Sketchup::Face; end; class Pane < DoorFace; end; " +
                  "m = Sketchup.active_model; m.entities.send(:add, Pane.new(m, nil, [Geom::Point3d.new, Geom::Point3d.new(1, 0, 0), Geom::Point3d.new(0, 1, 0)], []))");

        Assert.IsAssignableFrom<IFace>(model.Entities.ToArray().Single());
    });
}
