/*
 * Wraps the model's collection of saved views: listing, adding, erasing and selecting pages, and
 * attaching observers. Each member calls the matching Ruby method on the wrapped value, and
 * returned pages are wrapped through Create. Observers are converted with
 * PagesObserver.GetRubyValue before being passed to add_observer or remove_observer.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Linq;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Pages : Entity, IPages
{
  internal Pages(RubyValue value) : base(value)
  {
  }

  public IModel Parent
  {
    get
    {
      var parent = Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("parent"));
      // A nil parent gives null rather than a Model wrapper.
      return parent == RubyValue.Nil ? null : new Model(parent);
    }
  }

  /// <summary>
  /// Entries for which Create returns null are dropped, so the array can be shorter than the Ruby
  /// collection.
  /// </summary>
  public IPage[] ToArray() => ((RubyValue[])Ruby.RubyApi.rb_funcallv(Value, IdToArray)).Select(Create<IPage>)
    .Where(x => x != null).ToArray();

  public void AddObserver(IPagesObserver observer)
  {
    var observerValue = PagesObserver.GetRubyValue(observer);
    Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("add_observer"), observerValue);
  }

  public void RemoveObserver(IPagesObserver observer)
  {
    var observerValue = PagesObserver.GetRubyValue(observer);
    Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("remove_observer"), observerValue);
  }

  public IPage AddPage(string name) => Create<IPage>(
    Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("add"), name));

  public bool ErasePage(IPage page) =>
    (bool)Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("erase"), ((RubyInstance)page).Value);

  public IPage SelectedPage
  {
    get => Create<IPage>(Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("selected_page")));
    // The value must be a non-null Page from this layer, because the setter casts it to reach its
    // Ruby value.
    set => Ruby.RubyApi.rb_funcallv(Value, RubyId.GetIdByString("selected_page="), ((Page)value).Value);
  }

  private static readonly RubyId IdToArray = RubyId.GetIdByString("to_a");
}
