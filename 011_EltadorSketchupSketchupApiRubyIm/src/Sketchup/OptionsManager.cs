/*
 * Wraps a Ruby options manager and exposes its PageOptions entry as a typed provider.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class OptionsManager : RubyInstance, IOptionsManager
    {
        public OptionsManager(RubyValue value) : base(value)
        {
        }

        /// <summary>
        /// Each read looks the entry up again by key and returns a new wrapper.
        /// </summary>
        public IPageOptionsProvider PageOptions =>
            new PageOptionsProvider(RubyApi.rb_funcallv(Value, "[]", "PageOptions"));
    }
}
