/*
 * Creates Ruby UI cursors from image paths, only once per path. It caches the returned integer ids
 * and then selects a cursor by id.
 */
using System.Collections.Generic;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.UI;

public class CursorUtility : ICursorUtility
{
    private static readonly RubyValue UiModule;
    /// <summary>
    /// Keyed by the exact path string and held per instance, so two CursorUtility objects each
    /// create their own cursor for the same path.
    /// </summary>
    readonly Dictionary<string, int> _cursorCache = new Dictionary<string, int>();
    static CursorUtility()
    {
        UiModule = RubyApi.rb_const_get(RubyApi.Object, "UI");
    }

    public int CreateCursor(string cursorPath)
    {
        if (!_cursorCache.ContainsKey(cursorPath))
        {
            var nil = (RubyValue)0;
            var cursorId = RubyApi.rb_funcallv(UiModule, "create_cursor", cursorPath, nil, nil);
            // The id is stored before it is returned, so later calls with the same path never
            // reach Ruby again.
            _cursorCache[cursorPath] = (int)cursorId;
        }
        return _cursorCache[cursorPath];
    }

    public void SetCursor(int cursorId)
    {
        // The id is converted straight to a RubyValue and passed as the only argument.
        var nil = (RubyValue)cursorId;
        RubyApi.rb_funcallv(UiModule, "set_cursor", nil);
    }
}
