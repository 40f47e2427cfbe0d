/*
 * Exposes the host's shadow settings as typed managed properties by reading and writing string
 * keys through the Ruby [] and []= methods. Location values come back as doubles, the sun
 * direction becomes a dvec3, and the shadow time is converted between Unix seconds and DateTime.
 * Observers are registered by turning them into Ruby values first.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <summary>The C# implementation of <see cref="IShadowInfo" />.</summary>
internal class ShadowInfo : Entity, IShadowInfo {
    /// <summary>Initializes a new instance of the <see cref="ShadowInfo" /> class.</summary>
    /// <param name="value">The Ruby value containing the C# value of this.</param>
    public ShadowInfo(RubyValue value) : base(value) { }

    /// <inheritdoc />
    public double Latitude => (double)RubyApi.rb_funcallv(Value, "[]", "Latitude");
    /// <inheritdoc />
    public double Longitude => (double)RubyApi.rb_funcallv(Value, "[]", "Longitude");
    /// <inheritdoc />
    public double NorthAngle => (double)RubyApi.rb_funcallv(Value, "[]", "NorthAngle");
    /// <inheritdoc />
    public dvec3 SunDirection => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "[]", "SunDirection"));

    /// <inheritdoc />
    public DateTime ShadowTime {
        get {
            // The host stores seconds since 1970-01-01, so 86400 becomes 1970-01-02 00:00; the
            // result has an unspecified DateTimeKind.
            var time_t = (long)RubyApi.rb_funcallv(Value, "[]", "ShadowTime_time_t");
            return new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(time_t);
        }
        set {
            // Integer division drops fractions of a second, so 00:00:01.9 is stored as 1; any
            // DateTimeKind on the value is ignored.
            long time_t = (value - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond;
            RubyApi.rb_funcallv(Value, "[]=", "ShadowTime_time_t", time_t);
        }
    }

    /// <inheritdoc />
    public double TimeZoneOffset => (double)RubyApi.rb_funcallv(Value, "[]", "TZOffset");

    /// <inheritdoc />
    public bool DisplayShadows {
        get => (bool)RubyApi.rb_funcallv(Value, "[]", "DisplayShadows");
        set => RubyApi.rb_funcallv(Value, "[]=", "DisplayShadows", value);
    }

    /// <inheritdoc />
    public void AddObserver(IShadowInfoObserver observer) {
        // Adding and removing observers both use GetRubyValue to build the Ruby value handed to
        // the host.
        RubyValue observerValue = ShadowInfoObserver.GetRubyValue(observer);

        RubyApi.rb_funcallv(Value, "add_observer", observerValue);
    }

    /// <inheritdoc />
    public void RemoveObserver(IShadowInfoObserver observer) {
        RubyValue observerValue = ShadowInfoObserver.GetRubyValue(observer);

        RubyApi.rb_funcallv(Value, "remove_observer", observerValue);
    }
}
