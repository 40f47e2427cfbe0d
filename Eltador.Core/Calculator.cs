/*
 * Angle, field-of-view and frame computations the CAD plug-ins share.
 */
using GlmSharp;

namespace Eltador.UnitConversion;

public static class Calculator
{
    public static double DegreeToRadian(double degree) => degree * Math.PI / 180;

    public static double RadianToDegree(double radian) => radian * 180 / Math.PI;

    /// <summary>The same angle in [-π, π).</summary>
    public static double NormalizeRadian(double radian)
    {
        var result = (radian + Math.PI) % (2 * Math.PI);
        return (result < 0 ? result + 2 * Math.PI : result) - Math.PI;
    }

    /// <summary>The vertical field of view (radians) of a horizontal one at an aspect ratio (width / height).</summary>
    public static double FovHorizontalToVertical(double horizontal, double aspectRatio) => 2 * Math.Atan(Math.Tan(horizontal / 2) / aspectRatio);

    public static double FovVerticalToHorizontal(double vertical, double aspectRatio) => 2 * Math.Atan(Math.Tan(vertical / 2) * aspectRatio);

    /// <summary>The orientation turned by the rotation matrix (rotation applied after the orientation).</summary>
    public static dquat RotateQuat(dquat orientation, dmat3 rotation)
    {
        var o = orientation.ToMat3;
        dvec3 Rotate(dvec3 v) => rotation.Column0 * v.x + rotation.Column1 * v.y + rotation.Column2 * v.z;
        return dquat.FromMat3(new dmat3(Rotate(o.Column0), Rotate(o.Column1), Rotate(o.Column2)));
    }

    /// <summary>A unit vector that is not parallel to the given one.</summary>
    public static dvec3 GetNonParallelVector(dvec3 vector)
    {
        var direction = vector.Normalized;
        return Math.Abs(dvec3.Dot(direction, dvec3.UnitX)) < 0.9 ? dvec3.UnitX : dvec3.UnitY;
    }

    /// <summary>A frame at the centre whose z axis points along up; its x and y axes are any perpendicular pair.</summary>
    public static dmat4 ArbitraryTransformationFromCenterUp(dvec3 center, dvec3 up)
    {
        var z = up.Normalized;
        var x = dvec3.Cross(GetNonParallelVector(z), z).Normalized;
        var y = dvec3.Cross(z, x);
        return new dmat4(new dvec4(x, 0), new dvec4(y, 0), new dvec4(z, 0), new dvec4(center, 1));
    }
}
