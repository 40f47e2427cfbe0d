/*
 * The timer-driven half of Sketchup: observers of the Common module wait for it on a repeating UI
 * timer (SearchForCommon_CB), and RegisterTimer runs a managed action on a repeating UI timer
 * (SketchupInvoke).
 */
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public partial class Sketchup
{
    private static RubyValue UiModule => RubyApi.rb_const_get(RubyApi.Object, "UI");

    public unsafe void AddObserver(ICommonObserver observer)
    {
        lock (_unregisteredCommonObservers)
        {
            if (_hasCommon)
            {
                observer.OnObserverAttached();
                RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "Common"), "add_observer", CommonObserver.GetRubyValue(observer));
                return;
            }
            _unregisteredCommonObservers.Add(observer);
            if (_handleToThis.IsAllocated)
            {
                return;
            }
            _handleToThis = GCHandle.Alloc(this);
        }
        _timerId = RubyApi.rb_block_call(UiModule, "start_timer", [1.0, true], &SearchForCommon_CB,
            RubyValue.FromPointer(GCHandle.ToIntPtr(_handleToThis)));
    }

    public unsafe void RegisterTimer(Action action, TimeSpan interval)
    {
        var handle = GCHandle.Alloc(action);
        RubyApi.rb_block_call(UiModule, "start_timer", [interval.TotalSeconds, true], &SketchupInvoke,
            RubyValue.FromPointer(GCHandle.ToIntPtr(handle)));
    }
}
