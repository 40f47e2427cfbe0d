using System.Runtime.InteropServices;

namespace Eltador.MacInterop.CoreGraphics;

public readonly record struct Point(double X, double Y);

/// <summary>A Core Graphics event (CGEvent); a new one without a source tells the current mouse location.</summary>
public sealed partial class Event : IDisposable
{
    private const string CoreGraphicsLibrary = "/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics";
    private const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

    private nint _handle;

    public Event(object? source)
    {
        _handle = CGEventCreate(0);
    }

    /// <summary>The location of the event, in global display coordinates.</summary>
    public Point Location => CGEventGetLocation(_handle);

    public void Dispose()
    {
        if (_handle != 0)
        {
            CFRelease(_handle);
            _handle = 0;
        }
    }

    [LibraryImport(CoreGraphicsLibrary)]
    private static partial nint CGEventCreate(nint source);

    [LibraryImport(CoreGraphicsLibrary)]
    private static partial Point CGEventGetLocation(nint @event);

    [LibraryImport(CoreFoundationLibrary)]
    private static partial void CFRelease(nint handle);
}
