/*
 * Wraps the host's options manager; PageOptions indexes it with "PageOptions" and wraps the result
 * in a new PageOptionsProvider on every access.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class OptionsManager : RubyInstance, IOptionsManager
{
  public OptionsManager(RubyValue value) : base(value)
  {
  }

  public IPageOptionsProvider PageOptions => new PageOptionsProvider(Ruby.RubyApi.rb_funcallv(
    Value, RubyId.GetIdByString("[]"), (RubyValue)"PageOptions"));
}
