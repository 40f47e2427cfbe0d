using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Text;

namespace Eltador.Views.WebView;

/// <summary>
/// This marshaller is designed to be used with Apple's Objective-C interop layer. It converts an array of strings into an array of byte pointers. A null entry in the array is marshaled as a null byte pointer.
/// </summary>
[CustomMarshaller(typeof(string[]), MarshalMode.ManagedToUnmanagedIn, typeof(Utf8StringArrayMarshaller))]
public static class Utf8StringArrayMarshaller
{
    // The method that converts the managed array to an unmanaged type. This method is responsible for allocating the memory for the pointers.
    public static nint ConvertToUnmanaged(string[] managed)
    {
        if (managed is null || managed.Length == 0)
        {
            return nint.Zero;
        }

        // Allocate memory for an array of pointers.
        int arrayLength  = managed.Length;
        int pointerSize  = nint.Size;
        nint pointerArray = Marshal.AllocCoTaskMem((arrayLength + 1) * pointerSize) + pointerSize;
        Marshal.WriteIntPtr(pointerArray, -pointerSize, arrayLength);

        for (int i = 0; i < arrayLength; ++i)
        {
            // Initialize the pointer to zero in case of a null value.
            nint stringPointer = nint.Zero;
            
            string? str = managed[i];
            if (str is not null)
            {
                // Convert the managed string to an array of UTF8-encoded bytes
                byte[] bytes = Encoding.UTF8.GetBytes(str + "\0");

                stringPointer = Marshal.AllocCoTaskMem(bytes.Length);
                Marshal.Copy(bytes, 0, stringPointer, bytes.Length);
            }

            // Write the byte pointer to our array of pointers.
            Marshal.WriteIntPtr(pointerArray, i * pointerSize, stringPointer);
        }

        return pointerArray;
    }

    /// <summary>
    /// If the Unmanaged type requires cleanup, we can specify a Free method.
    /// </summary>
    public static void Free(nint unmanaged, int length)
    {
        if (unmanaged == nint.Zero) { return; }

        int pointerSize = nint.Size;
        for (int i = 0; i < length; ++i)
        {
            nint stringPtr = Marshal.ReadIntPtr(unmanaged, i * pointerSize);
            if (stringPtr != nint.Zero)
            {
                Marshal.FreeCoTaskMem(stringPtr);
            }
        }

        Marshal.FreeCoTaskMem(unmanaged - pointerSize);
    }

    public static void Free(nint unmanaged)
    {
        if (unmanaged == nint.Zero) { return; }

        Free(unmanaged, (int)Marshal.ReadIntPtr(unmanaged, -nint.Size));
    }
}
