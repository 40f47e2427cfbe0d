/*
 * Exposes the page-options entry ShowTransition as a bool, read through [] and written through []=
 * on each access.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class PageOptionsProvider : RubyInstance, IPageOptionsProvider
    {
        public PageOptionsProvider(RubyValue value) : base(value)
        {
        }
        public bool ShowTransition
        {
            get => (bool)RubyApi.rb_funcallv(Value, "[]", "ShowTransition");
            set => RubyApi.rb_funcallv(Value, "[]=", "ShowTransition", value);
        }
    }
}
