/*
 * Exposes the host's rendering options object. Settings are read by indexing it with a key name.
 * Observers are attached or detached by converting the managed observer to its Ruby counterpart
 * and calling add_observer or remove_observer on it.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class RenderingOptions(RubyValue value) : Entity(value), IRenderingOptions
{
    public bool DisplaySectionCuts => (bool)RubyApi.rb_funcallv(Value, "[]", "DisplaySectionCuts");
    
    public void AddObserver(IRenderingOptionsObserver observer)
    {
        var observerValue = RenderingOptionsObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "add_observer", observerValue);
    }

    public void RemoveObserver(IRenderingOptionsObserver observer)
    {
        var observerValue = RenderingOptionsObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "remove_observer", observerValue);
    }
}
