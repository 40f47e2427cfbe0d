/*
 * Wraps a Ruby camera, exposing projection settings and eye, direction and up as GlmSharp vectors.
 * Settings that only apply to one projection check perspective? first and throw
 * InvalidOperationException otherwise, so each such access costs two Ruby calls.
 */
using System.Runtime.CompilerServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;


class Camera : RubyInstance, ICamera
{
    public Camera(RubyValue value) : base(value)
    {
    }

    /// <summary>
    /// CallerMemberName puts the property name in the message, e.g. reading OrthographicHeight on a
    /// perspective camera throws "OrthographicHeight is only valid for an orthographic camera."
    /// </summary>
    private void VerifyIsOrthographic([CallerMemberName] string propertyName = "")
    {
        if (IsPerspective)
            throw new InvalidOperationException($"{propertyName} is only valid for an orthographic camera.");
    }

    private void VerifyIsPerspective([CallerMemberName] string propertyName = "")
    {
        if (!IsPerspective)
            throw new InvalidOperationException($"{propertyName} is only valid for a perspective camera.");
    }

    #region ICamera Members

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
        get => (bool)RubyApi.rb_funcallv(Value, "perspective?");
        set => RubyApi.rb_funcallv(Value, "perspective=", (RubyValue)value);
    }

    /// <summary>
    /// Reads Ruby's is_2d? result.
    /// </summary>
    public bool IsTwoPoint => (bool)RubyApi.rb_funcallv(Value, "is_2d?");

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
            RubyApi.rb_funcallv(Value, "height=", (RubyValue)value);
        }
    }

    public double Fov
    {
        get
        {
            VerifyIsPerspective();
            return (double)RubyApi.rb_funcallv(Value, "fov");
        }
        set
        {
            VerifyIsPerspective();
            RubyApi.rb_funcallv(Value, "fov=", (RubyValue)value);
        }
    }

    public bool FovIsHeight => (bool)RubyApi.rb_funcallv(Value, "fov_is_height?");

    /// <summary>
    /// All three vectors are converted through Point3D.ToDvec.
    /// </summary>
    public dvec3 Eye => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "eye"));

    public dvec3 Direction => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "direction"));

    public dvec3 Up => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "up"));

    #endregion

    public void Set(dvec3 eye, dvec3 direction, dvec3 up)
    {
        // Eye and the target (eye + direction) are passed as points, while up is passed as a vector.
        RubyApi.rb_funcallv(Value, "set", Point3D.ToRuby(eye), Point3D.ToRuby(eye + direction), Vector3D.ToRuby(up));
    }
}
