/*
 * Wraps a Ruby component definition: its name, file path, entities, behavior and instances, and
 * saving it to a file.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Linq;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class ComponentDefinition : DrawingElement, IComponentDefinition
{
    internal ComponentDefinition(RubyValue value) : base(value)
    {
    }

    public string Name
    {
        get
        {
            return (string)RubyApi.rb_funcallv(Value, IdName);
        }
        set
        {
            RubyApi.rb_funcallv(Value, "name=", value);
        }
    }

    public string Path
    {
        get
        {
            var value = RubyApi.rb_funcallv(Value, IdPath);
            // Ruby returns false when there is no path, and that becomes null. Any other value is
            // converted to a string.
            if (value == RubyValue.False)
                return null;
            return (string)value;
        }
    }

    static readonly RubyId IdName = "name";

    /// <summary>
    /// A new Entities wrapper is built on every access.
    /// </summary>
    public IEntities Entities => new Entities(RubyApi.rb_funcallv(Value, IdEntities));

    static readonly RubyId IdEntities = "entities";

    public IBehavior Behavior
    {
        get
        {
            return Entity.Create<IBehavior>(RubyApi.rb_funcallv(Value, IdBehavior));
        }
    }

    static readonly RubyId IdBehavior = "behavior";
    static readonly RubyId IdPath = "path";

    public IComponentInstance[] GetInstances()
    {
        var rubyInstances = (RubyValue[])RubyApi.rb_funcallv(Value, "instances");
        // Instances that CreateComponentInstance turns into null are dropped, so the array can be
        // shorter than the Ruby list.
        var managedInstances = rubyInstances.Select(CreateComponentInstance).Where(x => x != null);

        return managedInstances.ToArray();
    }

    public void SaveAs(string filePath)
    {
        // When save_as returns false, the method throws a general exception instead of returning a
        // status.
        var result = (bool)RubyApi.rb_funcallv(Value, "save_as", filePath);
        if (!result)
            throw new System.Exception("Could not save component");
    }
}
