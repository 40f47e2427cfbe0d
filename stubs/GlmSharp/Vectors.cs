// Stand-in for the GlmSharp library (not served by the NuGet feed): the vector types the code
// uses, as blittable structs with only the members it calls.
using System.Runtime.InteropServices;

namespace GlmSharp;

[StructLayout(LayoutKind.Sequential)]
public struct dvec2 : IEquatable<dvec2>
{
    public double x, y;
    public dvec2(double x, double y) { this.x = x; this.y = y; }
    public dvec2 xy => this;
    public static explicit operator vec2(dvec2 v) => new((float)v.x, (float)v.y);
    public static dvec2 operator +(dvec2 a, dvec2 b) => new(a.x + b.x, a.y + b.y);
    public static dvec2 operator -(dvec2 a, dvec2 b) => new(a.x - b.x, a.y - b.y);
    public static bool operator ==(dvec2 a, dvec2 b) => a.Equals(b);
    public static bool operator !=(dvec2 a, dvec2 b) => !a.Equals(b);
    public bool Equals(dvec2 o) => x.Equals(o.x) && y.Equals(o.y);
    public override bool Equals(object? obj) => obj is dvec2 o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => $"{x}, {y}";
}

[StructLayout(LayoutKind.Sequential)]
public struct dvec3 : IEquatable<dvec3>
{
    public double x, y, z;
    public dvec3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public dvec3(double s) : this(s, s, s) { }
    public dvec3(dvec2 v) : this(v.x, v.y, 0) { }
    public static dvec3 Zero => default;
    public static dvec3 Ones => new(1);
    public static dvec3 UnitX => new(1, 0, 0);
    public static dvec3 UnitY => new(0, 1, 0);
    public static dvec3 UnitZ => new(0, 0, 1);
    public dvec2 xy => new(x, y);
    public double LengthSqr => x * x + y * y + z * z;
    public double Length => Math.Sqrt(LengthSqr);
    public dvec3 Normalized => this / Length;
    public static double Dot(dvec3 a, dvec3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static dvec3 Cross(dvec3 a, dvec3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static dvec3 Min(dvec3 a, dvec3 b) => new(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
    public static dvec3 Max(dvec3 a, dvec3 b) => new(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
    public static dvec3 operator +(dvec3 a, dvec3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static dvec3 operator -(dvec3 a, dvec3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static dvec3 operator -(dvec3 a) => new(-a.x, -a.y, -a.z);
    public static dvec3 operator *(dvec3 a, double s) => new(a.x * s, a.y * s, a.z * s);
    public static dvec3 operator *(double s, dvec3 a) => a * s;
    public static dvec3 operator /(dvec3 a, double s) => new(a.x / s, a.y / s, a.z / s);
    public static explicit operator vec3(dvec3 v) => new((float)v.x, (float)v.y, (float)v.z);
    public static explicit operator dvec3(vec3 v) => new(v.x, v.y, v.z);
    public static bool operator ==(dvec3 a, dvec3 b) => a.Equals(b);
    public static bool operator !=(dvec3 a, dvec3 b) => !a.Equals(b);
    public bool Equals(dvec3 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
    public override bool Equals(object? obj) => obj is dvec3 o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"{x}, {y}, {z}";
}

/// <summary>
/// Unlike GlmSharp's dvec4, this stub has no +, binary -, scalar * or / operators and no Length or
/// Normalized.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct dvec4 : IEquatable<dvec4>
{
    public double x, y, z, w;
    public dvec4(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public dvec4(dvec3 v, double w) : this(v.x, v.y, v.z, w) { }
    public static dvec4 UnitX => new(1, 0, 0, 0);
    public static dvec4 UnitY => new(0, 1, 0, 0);
    public static dvec4 UnitZ => new(0, 0, 1, 0);
    public static dvec4 UnitW => new(0, 0, 0, 1);
    public dvec3 xyz => new(x, y, z);
    public static dvec4 operator -(dvec4 a) => new(-a.x, -a.y, -a.z, -a.w);
    public static bool operator ==(dvec4 a, dvec4 b) => a.Equals(b);
    public static bool operator !=(dvec4 a, dvec4 b) => !a.Equals(b);
    public bool Equals(dvec4 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
    public override bool Equals(object? obj) => obj is dvec4 o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public override string ToString() => $"{x}, {y}, {z}, {w}";
}

/// <summary>
/// Unlike GlmSharp's vec2, this stub has no arithmetic and no Equals or == of its own, so ==
/// between two values does not compile.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct vec2
{
    public float x, y;
    public vec2(float x, float y) { this.x = x; this.y = y; }
    public override string ToString() => $"{x}, {y}";
}

/// <summary>
/// Unlike GlmSharp's vec3, this stub defines only scalar division and no Equals or ==, so ==
/// between two values does not compile.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct vec3
{
    public float x, y, z;
    public vec3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public float r { readonly get => x; set => x = value; }
    public float g { readonly get => y; set => y = value; }
    public float b { readonly get => z; set => z = value; }
    public static vec3 operator /(vec3 a, float s) => new(a.x / s, a.y / s, a.z / s);
    public override string ToString() => $"{x}, {y}, {z}";
}

/// <summary>
/// Unlike GlmSharp's vec4, this stub defines only scalar * and / and no Equals or ==, so == between
/// two values does not compile.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct vec4
{
    public float x, y, z, w;
    public vec4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public vec4(vec3 v, float w) : this(v.x, v.y, v.z, w) { }
    public float r { readonly get => x; set => x = value; }
    public float g { readonly get => y; set => y = value; }
    public float b { readonly get => z; set => z = value; }
    public float a { readonly get => w; set => w = value; }
    public static vec4 operator *(vec4 v, float s) => new(v.x * s, v.y * s, v.z * s, v.w * s);
    public static vec4 operator /(vec4 v, float s) => new(v.x / s, v.y / s, v.z / s, v.w / s);
    public override string ToString() => $"{x}, {y}, {z}, {w}";
}

/// <summary>
/// Unlike GlmSharp's ivec2, this stub has no arithmetic operators.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ivec2 : IEquatable<ivec2>
{
    public int x, y;
    public ivec2(int x, int y) { this.x = x; this.y = y; }
    public static bool operator ==(ivec2 a, ivec2 b) => a.Equals(b);
    public static bool operator !=(ivec2 a, ivec2 b) => !a.Equals(b);
    public bool Equals(ivec2 o) => x == o.x && y == o.y;
    public override bool Equals(object? obj) => obj is ivec2 o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => $"{x}, {y}";
}

[StructLayout(LayoutKind.Sequential)]
public struct gvec4<T> : IEquatable<gvec4<T>>
{
    public T x, y, z, w;
    public gvec4(T x, T y, T z, T w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public T r { readonly get => x; set => x = value; }
    public T g { readonly get => y; set => y = value; }
    public T b { readonly get => z; set => z = value; }
    public T a { readonly get => w; set => w = value; }
    public static bool operator ==(gvec4<T> a, gvec4<T> b) => a.Equals(b);
    public static bool operator !=(gvec4<T> a, gvec4<T> b) => !a.Equals(b);
    public bool Equals(gvec4<T> o) => EqualityComparer<T>.Default.Equals(x, o.x) && EqualityComparer<T>.Default.Equals(y, o.y)
        && EqualityComparer<T>.Default.Equals(z, o.z) && EqualityComparer<T>.Default.Equals(w, o.w);
    public override bool Equals(object? obj) => obj is gvec4<T> o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public override string ToString() => $"{x}, {y}, {z}, {w}";
}
