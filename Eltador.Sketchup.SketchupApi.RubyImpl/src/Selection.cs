/*
 * Wraps the host's selection set, reading it through Ruby calls and registering selection
 * observers on it.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Selection : RubyInstance, ISelection
{
    public Selection(RubyValue value) : base(value)
    {
    }

    public IDrawingElement? First => Entity.Create<IDrawingElement>(RubyApi.rb_funcallv(Value, "first"));

    public bool IsSingleObject => (bool)RubyApi.rb_funcallv(Value, "single_object?");
    
    /// <summary>
    /// Entries that Entity.Create cannot wrap are dropped, so the array can be shorter than the
    /// Ruby selection.
    /// </summary>
    public IEntity?[] ToArray() => ((RubyValue[])RubyApi.rb_funcallv(Value, "to_a")).Select(Entity.Create<IEntity>).Where(v => v is not null).ToArray();

    public void Set(IEntity entity)
    {
        // The list starts as the current selection. The entity is removed if present, otherwise
        // appended, and the whole resulting list is handed to Ruby toggle.
        var list = ToArray().ToList();
        if (!list.Remove(entity))
            list.Add(entity);

        var values = RubyValue.CreateArray(list.Select(x => ((Ruby.IRubyInstance)x).Value).ToArray());
        RubyApi.rb_funcallv(Value, "toggle", values);
    }

    public void AddObserver(ISelectionObserver observer)
    {
        var observerValue = SelectionObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "add_observer", observerValue);
    }
}
