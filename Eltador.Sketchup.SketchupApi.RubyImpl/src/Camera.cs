/*
 * Wraps a Ruby camera. It reads and writes projection settings and converts eye, direction and up
 * between Ruby geometry and GlmSharp vectors.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using System.Runtime.CompilerServices;
using CSharp = System;
using RubyImpl = Eltador.Sketchup.SketchupApi.RubyImpl;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class Camera : RubyInstance, ICamera
{
    public Camera(RubyValue value) : base(value)
    {
    }

    /// <summary>
    /// CallerMemberName fills in the property name. A call from OrthographicHeight that fails
    /// reports "OrthographicHeight is only valid for an orthographic camera."
    /// </summary>
    void VerifyIsOrthographic([CallerMemberName] string propertyName = "")
    {
        if (IsPerspective)
            throw new CSharp.InvalidOperationException(propertyName + " is only valid for an orthographic camera.");
    }

    void VerifyIsPerspective([CallerMemberName] string propertyName = "")
    {
        if (!IsPerspective)
            throw new CSharp.InvalidOperationException(propertyName + " is only valid for a perspective camera.");
    }

    /// <summary>
    /// Only perspective cameras allow this. An orthographic camera throws InvalidOperationException
    /// before Ruby is asked for the ratio.
    /// </summary>
    public double AspectRatio
    {
        get
        {
            VerifyIsPerspective();
            return (double)RubyApi.rb_funcallv(Value, "aspect_ratio");
        }
    }

    public bool IsPerspective
    {
        // Setting this switches the projection. That changes which of Fov, AspectRatio and
        // OrthographicHeight throw afterwards.
        get => (bool)RubyApi.rb_funcallv(Value, "perspective?"); set => RubyApi.rb_funcallv(Value, "perspective=", value);
    }

    public bool IsTwoPoint => (bool)RubyApi.rb_funcallv(Value, "is_2d?");

    /// <summary>
    /// Both the getter and the setter check the projection first, so each access costs an extra
    /// Ruby call to perspective?.
    /// </summary>
    public double OrthographicHeight
    {
        get
        {
            VerifyIsOrthographic();
            return (double)RubyApi.rb_funcallv(Value, "height");
        }
        set
        {
            VerifyIsOrthographic();
            RubyApi.rb_funcallv(Value, "height=", value);
        }
    }

    public double Fov
    {
        get { VerifyIsPerspective(); return (double)RubyApi.rb_funcallv(Value, "fov"); }
        set { VerifyIsPerspective(); RubyApi.rb_funcallv(Value, "fov=", value); }
    }

    public bool FovIsHeight => (bool)RubyApi.rb_funcallv(Value, "fov_is_height?");

    /// <summary>
    /// Eye, Direction and Up are all converted with Point3D.ToDvec, including the two vector
    /// values.
    /// </summary>
    public GlmSharp.dvec3 Eye => RubyImpl.Geom.Point3D.ToDvec(RubyApi.rb_funcallv(Value, "eye"));

    public GlmSharp.dvec3 Direction => RubyImpl.Geom.Point3D.ToDvec(RubyApi.rb_funcallv(Value, "direction"));

    public GlmSharp.dvec3 Up => RubyImpl.Geom.Point3D.ToDvec(RubyApi.rb_funcallv(Value, "up"));

    public void Set(GlmSharp.dvec3 eye, GlmSharp.dvec3 direction, GlmSharp.dvec3 up)
    {
        // Eye and the target (eye + direction) are sent as Ruby points, and up as a Ruby vector.
        RubyApi.rb_funcallv(Value, "set", Geom.Point3D.ToRuby(eye), Geom.Point3D.ToRuby(eye + direction), Geom.Vector3D.ToRuby(up));
    }
}
