/*
 * Gets or sets which environment the host treats as current.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Environments : Entity, IEnvironments {
    internal Environments(RubyValue value) : base(value) {
    }

    public IEnvironment Current {
        get => Create<IEnvironment>(RubyApi.rb_funcallv(Value, "current"));
        // Any value that is not this Environment wrapper, null included, is sent as nil.
        set => RubyApi.rb_funcallv(Value, "current=", value is Environment environmentRuby ? environmentRuby.Value : RubyValue.Nil);
    }
}
