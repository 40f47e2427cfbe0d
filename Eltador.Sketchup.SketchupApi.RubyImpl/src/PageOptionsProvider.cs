/*
 * Reads and writes the ShowTransition entry of the page options by indexing its Ruby object with
 * [] and []=; the getter converts the result to bool.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class PageOptionsProvider(RubyValue value) : RubyInstance(value), IPageOptionsProvider
{
  public bool ShowTransition
  {
    get => (bool)Ruby.RubyApi.rb_funcallv(
      Value,
      RubyId.GetIdByString("[]"),
      (RubyValue)"ShowTransition");
    set => Ruby.RubyApi.rb_funcallv(
      Value,
      RubyId.GetIdByString("[]="),
      (RubyValue)"ShowTransition",
      value);
  }
}
