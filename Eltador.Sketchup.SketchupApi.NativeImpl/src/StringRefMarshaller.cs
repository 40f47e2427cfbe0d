/*
 * Custom marshaller that converts between managed strings and native string handles for
 * LibraryImport calls. Managed to native creates a handle holding the text, or an empty handle for
 * null. Native to managed asks the native string for its UTF-16 length and copies the text into a
 * new string. Free releases the handle once the call is done.
 */
using System.Buffers;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

[CustomMarshaller(typeof(String), MarshalMode.Default, typeof(StringRefMarshaller))]
public static partial class StringRefMarshaller
{
    public struct StringRef
    {
        public IntPtr Handle { get; set; }
    }

#pragma warning restore

    #region Functions

    [LibraryImport("SketchUpAPI")]
    private static partial SUResult SUStringCreate(out StringRef outStringRef);

    [LibraryImport("SketchUpAPI", StringMarshalling = StringMarshalling.Utf16)]
    private static partial SUResult SUStringCreateFromUTF16(out StringRef outStringRef, string charArray);

    [LibraryImport("SketchUpAPI")]
    private static partial SUResult SUStringRelease(ref StringRef stringRef);

    [LibraryImport("SketchUpAPI")]
    private static partial SUResult SUStringGetUTF16Length(StringRef stringRef, out long outLength);

    [LibraryImport("SketchUpAPI")]
    private static partial SUResult SUStringGetUTF16(StringRef stringRef, long charArrayLength, Span<char> outCharArray, out long outNumberOfCharsCopied);

    #endregion

    public static StringRef ConvertToUnmanaged(String managed)
    {
        // A null input still yields a valid empty native string, which an output parameter needs
        // in order to be filled.
        if (managed == null)
        {
            SUStringCreate(out var nullString);
            return nullString;
        }

        SUStringCreateFromUTF16(out var instance, managed!);

        return instance;
    }

    public static String ConvertToManaged(StringRef unmanaged)
    {
        // A zero handle maps back to null.
        if (unmanaged.Handle == 0)
        {
            return null!;
        }

        // The length is narrowed to int and sets the size of the new string.
        SUStringGetUTF16Length(unmanaged, out var length);
        return string.Create((int)length, unmanaged, (span, u) => {
            // Copies through a pooled buffer one char longer than the string, which leaves room
            // for the terminator the native copy writes; the passed length caps the copy.
            var buffer = ArrayPool<char>.Shared.Rent(span.Length + 1);
            SUStringGetUTF16(u, span.Length + 1, buffer, out _);
            buffer.AsSpan(0, span.Length).CopyTo(span);
            ArrayPool<char>.Shared.Return(buffer);
        });
    }

    public static void Free(StringRef unmanaged)
    {
        // Releases the native string once the generated stub has finished with it.
        SUStringRelease(ref unmanaged);
    }
}
