/*
 * Declares the value structs and enums that native calls pass or fill, plus a marshaller that
 * turns a native typed-value handle into a managed string or boxed object. Going in, both
 * marshaller flavours accept only null and create a new empty native typed value for the call to
 * write into. Coming back, they read the value's type tag and use the matching getter. The
 * generated stub then calls Free, which releases that handle. Result codes from these native calls
 * are never checked inside the converters.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

/// <summary>
/// MinPoint comes before MaxPoint, and that order fixes the struct layout handed to native code.
/// </summary>
public struct SUBoundingBox3D
{
    public dvec3 MinPoint
    {
        get;
        set;
    }

    public dvec3 MaxPoint
    {
        get;
        set;
    }
}

public struct SUColor
{
    public byte R
    {
        get;
        set;
    }
    public byte G
    {
        get;
        set;
    }
    public byte B
    {
        get;
        set;
    }
    public byte A
    {
        get;
        set;
    }

    public override string ToString()
    {
        // Alpha is printed first. For example, R=255, G=0, B=0 and A=255 gives "#FFFF0000".
        return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}

[CustomMarshaller(typeof(string), MarshalMode.Default, typeof(TypedValueRefMarshaller.ForString))]
[CustomMarshaller(typeof(object), MarshalMode.Default, typeof(TypedValueRefMarshaller.ForObject))]
public static partial class TypedValueRefMarshaller
{
    /// <summary>
    /// Holds only a pointer-sized handle, so it crosses the boundary as a single native pointer.
    /// </summary>
    public struct TypedValueRef
    {
        public nint Handle
        {
            get;
            set;
        }
    }

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueCreate")]
    private static partial SUResult Create(out TypedValueRef typedValue);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueRelease")]
    private static partial SUResult Release(ref TypedValueRef typedValue);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetType")]
    private static partial SUResult GetType(TypedValueRef typedValue, out SUTypedValueType type);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetInt32")]
    private static partial SUResult GetInt32(TypedValueRef typedValue, out int int32Value);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetDouble")]
    private static partial SUResult GetDouble(TypedValueRef typedValue, out double doubleValue);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetBool")]
    private static partial SUResult GetBool(TypedValueRef typedValue, [MarshalAs(UnmanagedType.I1)] out bool boolValue);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetTime")]
    private static partial SUResult GetTime(TypedValueRef typedValue, out long timeValue);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetString")]
    private static partial SUResult GetString(TypedValueRef typedValue, [MarshalUsing(typeof(StringRefMarshaller))] ref string stringValue);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTypedValueGetVector3d")]
    private static partial SUResult GetVector3d(TypedValueRef typedValue, out dvec3 vector3dValue);
    
    public static class ForString
    {
        public static TypedValueRef ConvertToUnmanaged(string? managed)
        {
            // A non-null input always throws. These marshallers therefore work only as output
            // slots, where a new empty typed value is created for the native function to fill.
            if (managed is not null) throw new NotImplementedException();
            Create(out var tv);
            return tv;
        }
        public static string? ConvertToManaged(TypedValueRef unmanaged)
        {
            TypedValueRefMarshaller.GetType(unmanaged, out var type);
            // Any value that is not a string yields null rather than an error. A caller cannot
            // tell an empty value from a value of another type.
            if (type != SUTypedValueType.STRING) return null;
            string? result = null;
            // The null-forgiving operator only satisfies the ref string signature, because result
            // starts as null.
            GetString(unmanaged, ref result!);
            return result;
        }

        /// <summary>
        /// Release takes its parameter by ref, but only this local copy is passed, so the caller's
        /// struct keeps its old handle value.
        /// </summary>
        public static void Free(TypedValueRef unmanaged)
        {
            Release(ref unmanaged);
        }
    }
    
    public static class ForObject
    {
        public static TypedValueRef ConvertToUnmanaged(object? managed)
        {
            if (managed is not null) throw new NotImplementedException();
            Create(out var tv);
            return tv;
        }
        public static object? ConvertToManaged(TypedValueRef unmanaged)
        {
            TypedValueRefMarshaller.GetType(unmanaged, out var type);
            // BYTE, SHORT, FLOAT, COLOR, STRING and ARRAY all reach the throwing branch. For
            // example, a STRING value returned through ForObject throws, while ForString would
            // return it.
            switch (type)
            {
                case SUTypedValueType.EMPTY:
                    return null;
                case SUTypedValueType.INT32:
                    GetInt32(unmanaged, out var int32);
                    return int32;
                case SUTypedValueType.DOUBLE:
                    GetDouble(unmanaged, out var doubleValue);
                    return doubleValue;
                case SUTypedValueType.BOOL:
                    GetBool(unmanaged, out var boolValue);
                    return boolValue;
                case SUTypedValueType.TIME:
                    GetTime(unmanaged, out var time);
                    // The time is returned as a boxed raw long, with no conversion to a date type.
                    return time;
                case SUTypedValueType.VECTOR3D:
                    GetVector3d(unmanaged, out var vector3d);
                    // The value is read straight into a dvec3, which relies on its three
                    // consecutive doubles matching the native vector.
                    return vector3d;
                case SUTypedValueType.ARRAY:
                default:
                    throw new ArgumentOutOfRangeException($"Non handled type {type}");
            }
        }

        public static void Free(TypedValueRef unmanaged)
        {
            Release(ref unmanaged);
        }
    }
}


public struct SUComponentBehavior
{
    public int SnapToBehavior;
    /// <summary>
    /// Each flag is marshalled as a single byte to match a one-byte native boolean.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)] public bool ComponentCutsOpening;
    [MarshalAs(UnmanagedType.I1)] public bool AlwaysFaceCamera;
    [MarshalAs(UnmanagedType.I1)] public bool ShadowsFaceSun;
    public long NoScaleMask;
}

public enum SUMaterialType
{
    COLORED = 0,
    TEXTURED = 1,
    COLORIZED_TEXTURE = 2,
}
[Serializable]
public enum SUResult
{
    /// <summary>
    /// Zero is the only success code, and the converters above ignore all of these codes.
    /// </summary>
    SU_ERROR_NONE = 0,
    SU_ERROR_NULL_POINTER_INPUT = 1,
    SU_ERROR_INVALID_INPUT = 2,
    SU_ERROR_NULL_POINTER_OUTPUT = 3,
    SU_ERROR_INVALID_OUTPUT = 4,
    SU_ERROR_OVERWRITE_VALID = 5,
    SU_ERROR_GENERIC = 6,
    SU_ERROR_SERIALIZATION = 7,
    SU_ERROR_OUT_OF_RANGE = 8,
    SU_ERROR_NO_DATA = 9,
    SU_ERROR_INSUFFICIENT_SIZE = 10,
    SU_ERROR_UNKNOWN_EXCEPTION = 11,
    SU_ERROR_MODEL_INVALID = 12,
    SU_ERROR_MODEL_VERSION = 13,
    SU_ERROR_LAYER_LOCKED = 14,
}

/// <summary>
/// The first digit of each name changes fastest, so V00, V10, V20 and V30 are the first four
/// consecutive doubles. Code that maps this struct onto a matrix must follow that order.
/// </summary>
public struct SUTransformation
{
    public double V00; 
    public double V10; 
    public double V20; 
    public double V30; 
    public double V01; 
    public double V11; 
    public double V21; 
    public double V31; 
    public double V02; 
    public double V12; 
    public double V22; 
    public double V32; 
    public double V03; 
    public double V13; 
    public double V23; 
    public double V33;
}

/// <summary>
/// These numbers are compared directly with what the native type query writes, so they must stay
/// equal to the native enumeration's values.
/// </summary>
public enum SUTypedValueType{
    EMPTY = 0,
    BYTE = 1,
    SHORT = 2,
    INT32 = 3,
    FLOAT = 4,
    DOUBLE = 5,
    BOOL = 6,
    COLOR = 7,
    TIME = 8,
    STRING = 9,
    VECTOR3D = 10,
    ARRAY = 11,
}
