/*
 * Gives managed code access to the host application: the active model, version, status bar, file
 * opening, toolbars, and application and frame-change observers. The static constructor resolves
 * the Sketchup module, the GC class and the version number once, so every instance, and other
 * classes reading SketchupModule, share them. Observers of the Common module stay queued until
 * SearchForCommon, reached through SearchForCommon_CB with a GC handle to the instance, finds that
 * module able to take observers; it then registers the queued ones and stops the timer.
 * SketchupInvoke lets Ruby run a managed Action passed as a GC handle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
#pragma warning disable CS0618 // Type or member is obsolete

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public partial class Sketchup : ISketchup
{
    static Sketchup()
    {
        SketchupModule = RubyApi.rb_const_get(RubyApi.Object, "Sketchup");
        GcClass = RubyApi.rb_const_get(RubyApi.Object, "GC");
        VersionNumber = (long)RubyApi.rb_funcallv(SketchupModule, "version_number");

        // Defines the Eltador module, then forces the static constructors of Layer and
        // PolygonMesh to run now rather than on first use.
        RubyApi.rb_define_module("Eltador");
        InitializePythonEvalCode();
    }
    
    private static void InitializePythonEvalCode()
    {
        // ReSharper disable RedundantNameQualifier
        RuntimeHelpers.RunClassConstructor(typeof(Layer).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(Geom.PolygonMesh).TypeHandle);
    }

    public static RubyValue SketchupModule { get; }
    public static RubyValue GcClass { get; }
    public static long VersionNumber { get; }

    public IModel? ActiveModel 
    {
        get
        {
            var model = RubyApi.rb_funcallv(SketchupModule, "active_model");
            // A nil result maps to null rather than to a wrapper around nil.
            return model == RubyValue.Nil ? null : new Model(model);
        }
    }

    public string Version => $"{(string)RubyApi.rb_funcallv(SketchupModule, "app_name")} {(string)RubyApi.rb_funcallv(SketchupModule, "version")}";
    private readonly List<ICommonObserver> _unregisteredCommonObservers = [];

    long ISketchup.VersionNumber => VersionNumber;

    /// <summary>
    /// Keeps only the digits above the hundred-millions place and adds 2000: 2400000000 / 100000000
    /// = 24, giving 2024.
    /// </summary>
    long ISketchup.CalenderVersionNumber => VersionNumber / 100000000 + 2000;

    public void AddObserver(IAppObserver observer) {
        var observerValue = AppObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(SketchupModule, "add_observer", observerValue);
    }

    public int AddObserver(IFrameChangeObserver observer) {
        var observerValue = FrameChangeObserver.GetRubyValue(observer);
        var pages = RubyApi.rb_const_get(SketchupModule, "Pages");
        // The integer Ruby returns is the id that RemoveObserver(int) needs to detach this
        // observer later.
        return (int)RubyApi.rb_funcallv(pages, "add_frame_change_observer", observerValue);
    }

    public void RemoveObserver(int frameChangeObserverId) {
        var pages = RubyApi.rb_const_get(SketchupModule, "Pages");
        RubyApi.rb_funcallv(pages, "remove_frame_change_observer", frameChangeObserverId);
    }

    [UnmanagedCallersOnly]
    internal static unsafe RubyValue SearchForCommon_CB(RubyValue blockarg, RubyValue data, int numberOfParameters, RubyValue* parameters) {
        try {
            // data holds a GC handle to the Sketchup instance that owns the search state.
            return RubyValue.FromGCHandle<Sketchup>(data).SearchForCommon();
        }
        catch (Exception ex) {
            return ex.RecoverFromException();
        }
    }

    private bool _hasCommon;
    private RubyValue SearchForCommon() {
        const string commonName = "Common";
        // If Common is missing or has no add_observer, nothing changes and a later call repeats
        // the check.
        if ((bool)RubyApi.rb_funcallv(RubyApi.Object, "const_defined?", commonName)) {
            var commonModule = RubyApi.rb_const_get(RubyApi.Object, commonName);
            if ((bool)RubyApi.rb_funcallv(commonModule, "respond_to?", "add_observer")) {
                // The UI timer is stopped and the handle freed before the queued observers are
                // attached.
                RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "UI"), "stop_timer", _timerId);
                _handleToThis.Free();
                lock (_unregisteredCommonObservers) {
                    foreach (var observer in _unregisteredCommonObservers) {
                        // Each queued observer is told it is attached before its Ruby counterpart
                        // is added to Common, and _hasCommon is set inside the same lock.
                        observer.OnObserverAttached();
                        var observerValue = CommonObserver.GetRubyValue(observer);
                        RubyApi.rb_funcallv(commonModule, "add_observer", observerValue);
                    }

                    _hasCommon = true;
                }
            }
        }

        return RubyValue.Nil;
    }
    
    private GCHandle _handleToThis;
    private int _timerId;

    public void SetStatusText(string statusText) {
        RubyApi.rb_funcallv(SketchupModule, "set_status_text", statusText);
    }

    public void SetVcbText(string label, string value) {
        // Position 1 receives the label and position 2 the value.
        RubyApi.rb_funcallv(SketchupModule, "set_status_text", label, 1);
        RubyApi.rb_funcallv(SketchupModule, "set_status_text", value, 2);
    }

    public string FormatLength(double length) {
        // The double goes to Length.new unconverted, and the text comes from Length#to_s.
        var l = RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "Length"), "new", length);
        return (string)RubyApi.rb_funcallv(l, "to_s");
    }
    
    [UnmanagedCallersOnly]
    internal static unsafe RubyValue SketchupInvoke(RubyValue blockArg, RubyValue data, int numberOfParameters, RubyValue* parameters) {
        try {
            RubyValue.FromGCHandle<Action>(data)();
            return RubyValue.Nil;
        }
        catch (Exception ex) {
            return ex.RecoverFromException();
        }
    }
    
    public bool OpenFile(string filename) => (bool)RubyApi.rb_funcallv(SketchupModule, "open_file", filename);

    public void RefreshToolbars() => RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "UI"), "refresh_toolbars");
}
