/*
 * Creates Ruby UI cursors from image paths and sets the active one by its integer id. Ids are
 * cached per path in each instance, so repeated requests for one path reuse the first id.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

public class CursorUtility : ICursorUtility
{
    private static readonly RubyValue UiModule;

    static CursorUtility()
    {
        UiModule = RubyApi.rb_const_get(RubyApi.Object, "UI");
    }

    public int CreateCursor(string cursorPath)
    {
        // A duplicate path skips the Ruby call; the cache belongs to this instance, so separate
        // instances each create their own cursor.
        if (!_cursorCache.ContainsKey(cursorPath))
        {
            RubyValue zero = (RubyValue)0;
            // Passes 0 for both trailing arguments; the returned Ruby value is stored as an int
            // id.
            RubyValue cursorId = RubyApi.rb_funcallv(UiModule, "create_cursor", (RubyValue)cursorPath, zero, zero);
            _cursorCache[cursorPath] = (int)cursorId;
        }

        return _cursorCache[cursorPath];
    }

    //https://ruby.sketchup.com/UI.html#set_cursor-class_method
    public void SetCursor(int cursorId)
    {
        RubyValue id = (RubyValue)cursorId;
        RubyApi.rb_funcallv(UiModule, "set_cursor", id);
    }
    private readonly Dictionary<string, int> _cursorCache = [];
}
