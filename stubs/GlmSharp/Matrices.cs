// Stand-in for the GlmSharp library (not served by the NuGet feed): the matrix and quaternion
// types the code uses, column-major (field m{column}{row}), with only the members it calls.
using System.Runtime.InteropServices;

namespace GlmSharp;

/// <summary>
/// Unlike GlmSharp's dmat3, this stub has no Identity, multiplication, Inverse, Equals or == of its
/// own, so == between two values does not compile.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct dmat3
{
    public double m00, m01, m02, m10, m11, m12, m20, m21, m22;
    public dmat3(dvec3 c0, dvec3 c1, dvec3 c2)
    {
        m00 = c0.x; m01 = c0.y; m02 = c0.z;
        m10 = c1.x; m11 = c1.y; m12 = c1.z;
        m20 = c2.x; m21 = c2.y; m22 = c2.z;
    }
    public dvec3 Column0 => new(m00, m01, m02);
    public dvec3 Column1 => new(m10, m11, m12);
    public dvec3 Column2 => new(m20, m21, m22);
    public dmat3 Transposed => new(new(m00, m10, m20), new(m01, m11, m21), new(m02, m12, m22));
}

[StructLayout(LayoutKind.Sequential)]
public struct dmat4 : IEquatable<dmat4>, IEnumerable<double>
{
    public double m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

    public dmat4(double m00, double m01, double m02, double m03, double m10, double m11, double m12, double m13,
        double m20, double m21, double m22, double m23, double m30, double m31, double m32, double m33)
    {
        this.m00 = m00; this.m01 = m01; this.m02 = m02; this.m03 = m03;
        this.m10 = m10; this.m11 = m11; this.m12 = m12; this.m13 = m13;
        this.m20 = m20; this.m21 = m21; this.m22 = m22; this.m23 = m23;
        this.m30 = m30; this.m31 = m31; this.m32 = m32; this.m33 = m33;
    }
    public dmat4(dvec4 c0, dvec4 c1, dvec4 c2, dvec4 c3)
        : this(c0.x, c0.y, c0.z, c0.w, c1.x, c1.y, c1.z, c1.w, c2.x, c2.y, c2.z, c2.w, c3.x, c3.y, c3.z, c3.w) { }
    public dmat4(dmat3 m)
        : this(m.m00, m.m01, m.m02, 0, m.m10, m.m11, m.m12, 0, m.m20, m.m21, m.m22, 0, 0, 0, 0, 1) { }

    public static dmat4 Identity => new(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
    public dvec4 Column0 => new(m00, m01, m02, m03);
    public dvec4 Column1 => new(m10, m11, m12, m13);
    public dvec4 Column2 => new(m20, m21, m22, m23);
    public dvec4 Column3 => new(m30, m31, m32, m33);

    /// <summary>The 16 values column by column, the order of the 16-value constructor.</summary>
    public double[] ToArray() => [m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33];
    public IEnumerator<double> GetEnumerator() => ((IEnumerable<double>)ToArray()).GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    private static dmat4 FromArray(double[] a) => new(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10], a[11], a[12], a[13], a[14], a[15]);

    public static dmat4 Translate(dvec3 v) => new(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, v.x, v.y, v.z, 1);
    public static dmat4 Scale(double s) => new(s, 0, 0, 0, 0, s, 0, 0, 0, 0, s, 0, 0, 0, 0, 1);
    public static dmat4 RotateZ(double angle) => Rotate(angle, dvec3.UnitZ);

    /// <summary>Rotation by angle (radians) about axis, counter-clockwise looking down the axis.</summary>
    public static dmat4 Rotate(double angle, dvec3 axis)
    {
        var a = axis.Normalized;
        double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
        return new(
            c + t * a.x * a.x, t * a.x * a.y + s * a.z, t * a.x * a.z - s * a.y, 0,
            t * a.x * a.y - s * a.z, c + t * a.y * a.y, t * a.y * a.z + s * a.x, 0,
            t * a.x * a.z + s * a.y, t * a.y * a.z - s * a.x, c + t * a.z * a.z, 0,
            0, 0, 0, 1);
    }

    /// <summary>Gauss-Jordan inverse with partial pivoting.</summary>
    public dmat4 Inverse
    {
        get
        {
            var m = new double[4, 8];
            var v = ToArray();
            for (var r = 0; r < 4; r++)
            {
                for (var c = 0; c < 4; c++) m[r, c] = v[c * 4 + r];
                m[r, 4 + r] = 1;
            }
            for (var col = 0; col < 4; col++)
            {
                var pivot = col;
                for (var r = col + 1; r < 4; r++) if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col])) pivot = r;
                for (var c = 0; c < 8; c++) (m[col, c], m[pivot, c]) = (m[pivot, c], m[col, c]);
                var p = m[col, col];
                for (var c = 0; c < 8; c++) m[col, c] /= p;
                for (var r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    var f = m[r, col];
                    for (var c = 0; c < 8; c++) m[r, c] -= f * m[col, c];
                }
            }
            var result = new double[16];
            for (var r = 0; r < 4; r++)
                for (var c = 0; c < 4; c++) result[c * 4 + r] = m[r, 4 + c];
            return FromArray(result);
        }
    }

    public static dvec4 operator *(dmat4 m, dvec4 v) => new(
        m.m00 * v.x + m.m10 * v.y + m.m20 * v.z + m.m30 * v.w,
        m.m01 * v.x + m.m11 * v.y + m.m21 * v.z + m.m31 * v.w,
        m.m02 * v.x + m.m12 * v.y + m.m22 * v.z + m.m32 * v.w,
        m.m03 * v.x + m.m13 * v.y + m.m23 * v.z + m.m33 * v.w);

    public static dmat4 operator *(dmat4 a, dmat4 b) => new(a * b.Column0, a * b.Column1, a * b.Column2, a * b.Column3);
    public static bool operator ==(dmat4 a, dmat4 b) => a.Equals(b);
    public static bool operator !=(dmat4 a, dmat4 b) => !a.Equals(b);
    public bool Equals(dmat4 o) => ToArray().AsSpan().SequenceEqual(o.ToArray());
    public override bool Equals(object? obj) => obj is dmat4 o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(Column0, Column1, Column2, Column3);
    public override string ToString() => string.Join(", ", ToArray());
}

/// <summary>
/// Unlike GlmSharp's dquat, this stub has no multiplication, Identity, Normalized, Equals or == of
/// its own, so == between two values does not compile.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct dquat
{
    public double x, y, z, w;
    public dquat(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    /// <summary>The unit quaternion of a rotation matrix.</summary>
    public static dquat FromMat3(dmat3 m)
    {
        var trace = m.m00 + m.m11 + m.m22;
        if (trace > 0)
        {
            var s = Math.Sqrt(trace + 1) * 2;
            return new((m.m12 - m.m21) / s, (m.m20 - m.m02) / s, (m.m01 - m.m10) / s, s / 4);
        }
        if (m.m00 > m.m11 && m.m00 > m.m22)
        {
            var s = Math.Sqrt(1 + m.m00 - m.m11 - m.m22) * 2;
            return new(s / 4, (m.m10 + m.m01) / s, (m.m20 + m.m02) / s, (m.m12 - m.m21) / s);
        }
        if (m.m11 > m.m22)
        {
            var s = Math.Sqrt(1 + m.m11 - m.m00 - m.m22) * 2;
            return new((m.m10 + m.m01) / s, s / 4, (m.m21 + m.m12) / s, (m.m20 - m.m02) / s);
        }
        var s2 = Math.Sqrt(1 + m.m22 - m.m00 - m.m11) * 2;
        return new((m.m20 + m.m02) / s2, (m.m21 + m.m12) / s2, s2 / 4, (m.m01 - m.m10) / s2);
    }

    public dmat3 ToMat3 => new(
        new(1 - 2 * (y * y + z * z), 2 * (x * y + w * z), 2 * (x * z - w * y)),
        new(2 * (x * y - w * z), 1 - 2 * (x * x + z * z), 2 * (y * z + w * x)),
        new(2 * (x * z + w * y), 2 * (y * z - w * x), 1 - 2 * (x * x + y * y)));
}
