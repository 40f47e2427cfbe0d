/*
 * Implements ISketchup on top of the host's Sketchup module. The static constructor resolves the
 * module, the GC class and the version number once; instance members then call into the module for
 * the model, version text, status bar, length formatting, files and observers. SearchForCommon
 * waits until a Ruby Common constant with add_observer exists, then stops the UI timer, frees the
 * GC handle to this instance and attaches the queued ICommonObserver instances under a lock.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Eltador.Core;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <inheritdoc cref="ISketchup" />
public class Sketchup : ISketchup {
    /// <summary>
    /// Runs before any static member is read, so SketchupModule, GcClass and VersionNumber are set
    /// once and stay fixed for the rest of the process.
    /// </summary>
    static Sketchup() {
        SketchupModule = RubyApi.rb_const_get(RubyApi.Object, "Sketchup");
        GcClass = RubyApi.rb_const_get(RubyApi.Object, "GC");

        VersionNumber = (long)RubyApi.rb_funcallv(SketchupModule, "version_number");

        RubyApi.rb_define_module("Eltador");

        // Forces the static constructors of Layer and PolygonMesh to run now, during this static
        // constructor, rather than when they are first used.
        InitializePythonEvalCode();
    }

    /// <summary>
    /// Set to true only after the queued common observers have been attached.
    /// </summary>
    private bool _hasCommon;
    // We need to store this as a field as otherwise GC.KeepAlive(this) isn't working.
    private GCHandle _handleToThis;
    /// <summary>
    /// Id of the UI timer that SearchForCommon stops once Common is found.
    /// </summary>
    private int _timerId;
    /// <summary>
    /// Holds common observers until Common exists; reads and updates happen under a lock on this
    /// list.
    /// </summary>
    private readonly List<ICommonObserver> _unregisteredCommonObservers = new();

    /// <summary>Initializes a new instance of the <see cref="Sketchup" /> class.</summary>
    public Sketchup() { }

    public static RubyValue SketchupModule { get; }

    public static RubyValue GcClass { get; }

    public static long VersionNumber { get; }

    /// <summary>
    /// Ruby block callback whose data argument is a GCHandle to a Sketchup instance; the block
    /// arguments are ignored.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static unsafe RubyValue SearchForCommonCallback(RubyValue blockarg, RubyValue data, int numberOfParameters,
        RubyValue* parameters) {
        try {
            return RubyValue.FromGCHandle<Sketchup>(data).SearchForCommon();
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    /// <summary>
    /// Runs the Action stored in the GCHandle passed as data and returns nil to Ruby.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static unsafe RubyValue InvokeActionCallback(RubyValue blockArg, RubyValue data, int numberOfParameters,
        RubyValue* parameters) {
        try {
            RubyValue.FromGCHandle<Action>(data)();
            return RubyValue.Nil;
        }
        catch (Exception e) {
            return RubyApi.RecoverFromException(e);
        }
    }

    private static void InitializePythonEvalCode() {
        RuntimeHelpers.RunClassConstructor(typeof(Layer).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(Geom.PolygonMesh).TypeHandle);
    }

    /// <inheritdoc />
    public IModel ActiveModel {
        get {
            RubyValue value = RubyApi.rb_funcallv(SketchupModule, "active_model");
            // With no open model the host returns nil, and the property gives null.
            if (value == RubyValue.Nil)
                return null;
            return new Model(value);
        }
    }

    /// <inheritdoc />
    public string Version {
        get {
            var ver1 = (string)RubyApi.rb_funcallv(SketchupModule, "app_name");
            var ver2 = (string)RubyApi.rb_funcallv(SketchupModule, "version");
            return ver1 + " " + ver2;
        }
    }

    long ISketchup.VersionNumber => VersionNumber;
    /// <summary>
    /// Integer division keeps the leading digits, so a VersionNumber of 1712345678 gives 17 + 2000
    /// = 2017.
    /// </summary>
    long ISketchup.CalenderVersionNumber => VersionNumber / 100000000L + 2000;

    /// <inheritdoc />
    public void AddObserver(IAppObserver observer) {
        RubyValue observerValue = AppObserver.GetRubyValue(observer);

        RubyApi.rb_funcallv(SketchupModule, "add_observer", observerValue);
    }

    /// <inheritdoc />
    public int AddObserver(IFrameChangeObserver observer) {
        RubyValue observerValue = FrameChangeObserver.GetRubyValue(observer);

        // The id comes from the host and is the only handle that RemoveObserver(int) accepts.
        var id = (int)RubyApi.rb_funcallv(RubyApi.rb_const_get(SketchupModule, "Pages"), "add_frame_change_observer",
            observerValue);
        return id;
    }

    /// <inheritdoc />
    public void RemoveObserver(int frameChangeObserverId) {
        RubyApi.rb_funcallv(RubyApi.rb_const_get(SketchupModule, "Pages"), "remove_frame_change_observer",
            frameChangeObserverId);
    }

    /// <summary>
    /// Does nothing until Common is defined and responds to add_observer, so it can be called again
    /// safely; once it succeeds, the timer is stopped before the handle is freed.
    /// </summary>
    private RubyValue SearchForCommon() {
        if ((bool)RubyApi.rb_funcallv(RubyApi.Object, "const_defined?", "Common")) {
            RubyValue common = RubyApi.rb_const_get(RubyApi.Object, "Common");
            if ((bool)RubyApi.rb_funcallv(common, "respond_to?", "add_observer")) {
                RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "UI"), "stop_timer", _timerId);
                _handleToThis.Free();

                lock (_unregisteredCommonObservers) {
                    foreach (ICommonObserver commonObserver in _unregisteredCommonObservers) {
                        // Each observer is told it is attached before the host registers it.
                        commonObserver.OnObserverAttached();
                        RubyValue observerValue = CommonObserver.GetRubyValue(commonObserver);
                        RubyApi.rb_funcallv(common, "add_observer", observerValue);
                    }

                    _hasCommon = true;
                }
            }
        }

        return RubyValue.Nil;
    }

    public void SetStatusText(string statusText) {
        RubyApi.rb_funcallv(SketchupModule, "set_status_text", statusText);
    }

    public void SetVcbText(string label, string value) {
        // Writes the label to status slot 1 and the value to slot 2.
        RubyApi.rb_funcallv(SketchupModule, "set_status_text", label, 1);
        RubyApi.rb_funcallv(SketchupModule, "set_status_text", value, 2);
    }

    public string FormatLength(double length) {
        // The double is passed to Length unconverted, and Length#to_s does the formatting.
        var lengthObject = RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "Length"), "new", length);

        return (string)RubyApi.rb_funcallv(lengthObject, "to_s");
    }

    public bool OpenFile(string filename) {
        // Returns the boolean that the host's open_file result is cast to.
        return (bool)RubyApi.rb_funcallv(SketchupModule, "open_file", filename);
    }

    public void RefreshToolbars() {
        RubyApi.rb_funcallv(RubyApi.rb_const_get(RubyApi.Object, "UI"), "refresh_toolbars");
    }
}
