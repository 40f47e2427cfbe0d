/*
 * Wraps the Ruby scene collection. It lists scenes as Page wrappers, adds and erases scenes, and
 * gets or sets the selected one. It registers observers by converting each IPagesObserver with
 * PagesObserver.GetRubyValue and passing the result to the Ruby add_observer or remove_observer
 * method.
 */
using System;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class Pages : Entity, IPages
    {
        private static readonly RubyId IdToArray  = "to_a";

        public Pages(RubyValue value) : base(value)
        {
        }


        public IModel Parent
        {
            get
            {
                // A nil parent yields null, not a Model wrapping nil.
                var val = RubyApi.rb_funcallv(Value, "parent");
                if (val == RubyValue.Nil)
                    return null;
                return new Model(val);
            }
        }

        /// <summary>
        /// Returns a snapshot taken at call time, so later additions or erasures do not change the
        /// array.
        /// </summary>
        public IPage[] ToArray()
        {
            return Array.ConvertAll(
                (RubyValue[])RubyApi.rb_funcallv(Value, Pages.IdToArray),
                x => (IPage)new Page(x));
        }

        public void AddObserver(IPagesObserver observer)
        {
            RubyValue pagesObserver = PagesObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "add_observer", pagesObserver);
        }

        /// <summary>
        /// Removal passes whatever GetRubyValue returns for the object given, the same conversion
        /// AddObserver uses.
        /// </summary>
        public void RemoveObserver(IPagesObserver observer)
        {
            RubyValue pagesObserver = PagesObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "remove_observer", pagesObserver);
        }

        public IPage AddPage(string name)
        {
            // Returns null when Ruby's add answers nil.
            RubyValue val = RubyApi.rb_funcallv(Value, "add", name);
            if (val == RubyValue.Nil)
                return null;
            return new Page(val);
        }

        public bool ErasePage(IPage page)
        {
            // The page must derive from RubyInstance, as Page does; any other IPage implementation
            // fails the cast.
            return (bool)RubyApi.rb_funcallv(Value, "erase", ((RubyInstance)page).Value);
        }

        public IPage SelectedPage
        {
            get
            {
                var val = RubyApi.rb_funcallv(Value, "selected_page");
                if (val == RubyValue.Nil)
                    return null;
                return new Page(val);
            }
            // The setter needs a non-null Page instance; another IPage fails the cast, and null
            // fails on reading Value.
            set => RubyApi.rb_funcallv(Value, "selected_page=", ((Page)value).Value);
        }
    }
}
