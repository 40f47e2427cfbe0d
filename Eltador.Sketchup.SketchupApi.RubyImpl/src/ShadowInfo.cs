/*
 * Reads and writes the host's shadow settings by indexing the Ruby shadow-info object with key
 * names. The sun direction is converted to a GlmSharp vector, and the shadow time is converted
 * between Unix seconds and DateTime.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class ShadowInfo(RubyValue value) : Entity(value), IShadowInfo
{
    public double Latitude => (double)RubyApi.rb_funcallv(Value, "[]", "Latitude");
    public double Longitude => (double)RubyApi.rb_funcallv(Value, "[]", "Longitude");
    public double NorthAngle => (double)RubyApi.rb_funcallv(Value, "[]", "NorthAngle");
    public GlmSharp.dvec3 SunDirection => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "[]", "SunDirection"));

    public DateTime ShadowTime
    {
        get
        {
            // The stored value counts seconds from the 1970 epoch, so 86400 adds exactly one day
            // to it; the result has unspecified DateTimeKind.
            var timestamp = (long)RubyApi.rb_funcallv(Value, "[]", "ShadowTime_time_t");
            return new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(timestamp);
        }
        set {
            // Ticks are divided by TicksPerSecond with integer division, so fractions of a second
            // are dropped: 90.7 seconds past the epoch is stored as 90.
            var timestamp = (value - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond;
            RubyApi.rb_funcallv(Value, "[]=", "ShadowTime_time_t", timestamp);
        }
    }

    public double TimeZoneOffset => (double)RubyApi.rb_funcallv(Value, "[]", "TZOffset");
    
    public bool DisplayShadows
    {
        get => (bool)RubyApi.rb_funcallv(Value, "[]", "DisplayShadows");
        set => RubyApi.rb_funcallv(Value, "[]=", "DisplayShadows", value);
    }
    
    public void AddObserver(IShadowInfoObserver observer) {
        var observerValue = ShadowInfoObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "add_observer", observerValue);
    }

    public void RemoveObserver(IShadowInfoObserver observer) {
        var observerValue = ShadowInfoObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "remove_observer", observerValue);
    }
}
