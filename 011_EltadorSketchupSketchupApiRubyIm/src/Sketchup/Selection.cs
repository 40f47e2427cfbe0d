/*
 * Wraps the host's selection object, reading its entities and single-object flag and sending
 * toggle and observer registration calls to it.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <summary>The C# implementation of a set of currently selected <see cref="IEntity" />.</summary>
internal class Selection : RubyInstance, ISelection {
    public Selection(RubyValue value) : base(value) { }

    /// <inheritdoc />
    public IDrawingElement First => Entity.Create(RubyApi.rb_funcallv(Value, "first")) as IDrawingElement;
    /// <inheritdoc />
    public bool IsSingleObject => (bool)RubyApi.rb_funcallv(Value, "single_object?");

    /// <inheritdoc />
    public IEntity[] ToArray() {
        // to_a yields a Ruby array that is cast to RubyValue[], and each element is wrapped by
        // Entity.Create.
        return Array.ConvertAll((RubyValue[])RubyApi.rb_funcallv(Value, "to_a"), Entity.Create);
    }

    /// <inheritdoc />
    public void Set(IEntity entity) {
        // The current entities are copied so the target entity can be removed if present or added
        // if absent before the whole list is sent to toggle; for a selection {A, B}, Set(C)
        // toggles [A, B, C] and Set(A) toggles [B].
        List<IEntity> entities = ToArray().ToList();

        if (!entities.Remove(entity))
            entities.Add(entity);

        RubyValue entityValues = RubyValue.CreateArray(entities.Select(x => ((IRubyInstance)x).Value).ToArray());
        RubyApi.rb_funcallv(Value, "toggle", entityValues);
    }

    /// <inheritdoc />
    public void AddObserver(ISelectionObserver observer) {
        // Converts the managed observer to the Ruby value the host can store.
        RubyValue observerValue = SelectionObserver.GetRubyValue(observer);

        RubyApi.rb_funcallv(Value, "add_observer", observerValue);
    }
}
