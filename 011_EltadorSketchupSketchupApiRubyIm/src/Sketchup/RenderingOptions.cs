/*
 * Wraps a Ruby rendering-options object. It reads the DisplaySectionCuts entry by key and attaches
 * or detaches observers converted by RenderingOptionsObserver.GetRubyValue.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class RenderingOptions : Entity, IRenderingOptions
    {
        public RenderingOptions(RubyValue value) : base(value)
        {
        }


        /// <summary>
        /// Read-only here; each access does a [] lookup by key and casts the result to bool.
        /// </summary>
        public bool DisplaySectionCuts
        {
            get => (bool)RubyApi.rb_funcallv(Value, "[]", "DisplaySectionCuts");
        }


        public void AddObserver(IRenderingOptionsObserver observer)
        {
            var renderingOptionsObserver = RenderingOptionsObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "add_observer", renderingOptionsObserver);
        }

        /// <summary>
        /// Passes whatever GetRubyValue returns for the given object to Ruby's remove_observer, the
        /// same conversion AddObserver uses.
        /// </summary>
        public void RemoveObserver(IRenderingOptionsObserver observer)
        {
            var renderingOptionsObserver = RenderingOptionsObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "remove_observer", renderingOptionsObserver);
        }
    }
}
