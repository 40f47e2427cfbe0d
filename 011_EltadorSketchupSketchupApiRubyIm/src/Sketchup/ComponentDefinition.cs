/*
 * Wraps a Ruby component definition and exposes its name, path, entities, behaviour and instances,
 * and saving to disk. Every read calls Ruby again and returns a new wrapper.
 */
using System;
using GlmSharp;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;


class ComponentDefinition : DrawingElement, IComponentDefinition
{
    private static readonly RubyId IdName = "name";
    private static readonly RubyId IdEntities = "entities";
    private static readonly RubyId IdBehavior = "behavior";
    private static readonly RubyId IdPath = "path";

    public ComponentDefinition(RubyValue value) : base(value)
    {
    }

    #region Properties

    public string Name
    {
        get => (string)RubyApi.rb_funcallv(Value, IdName);
        set => RubyApi.rb_funcallv(Value, "name=", (RubyValue)value);
    }

    public string? Path
    {
        get
        {
            RubyValue result = RubyApi.rb_funcallv(Value, IdPath);
            // Ruby reports a definition with no path as false rather than Nil, mapped here to
            // null.
            return result == RubyValue.False ? null : (string)result;
        }
    }

    /// <summary>
    /// Each access builds a new Entities wrapper.
    /// </summary>
    public IEntities Entities => new Entities(RubyApi.rb_funcallv(Value, IdEntities));

    public IBehavior Behavior => new Behavior(RubyApi.rb_funcallv(Value, IdBehavior));

    #endregion

    #region Drawing Methods

    public IComponentInstance[] GetInstances()
    {
        // Each Ruby instance is wrapped as a ComponentInstance, keeping Ruby's order; none gives
        // an empty array.
        return Array.ConvertAll((RubyValue[])RubyApi.rb_funcallv(Value, "instances"),
            x => (IComponentInstance) new ComponentInstance(x));
    }

    #endregion

    public void SaveAs(string filePath)
    {
        // A false result from save_as becomes an exception, so callers never see a silent failure.
        if (!(bool)RubyApi.rb_funcallv(Value, "save_as", (RubyValue)filePath))
            throw new Exception("Could not save component");
    }
}
