using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Eltador.MacInterop.AppKit;

/// <summary>
/// An observer of a window's notifications in the default NSNotificationCenter: an instance of a
/// small Objective-C class whose one method calls the action back.
/// </summary>
public sealed unsafe partial class WindowObserver
{
    private static readonly ConcurrentDictionary<nint, Action> Actions = new();
    private static readonly Lazy<nint> ObserverClass = new(RegisterObserverClass);

    private nint _observer;

    internal WindowObserver(Window window, string notificationName, Action action)
    {
        _observer = objc_msgSend(objc_msgSend(ObserverClass.Value, Window.sel_registerName("alloc")), Window.sel_registerName("init"));
        Actions[_observer] = action;
        var name = objc_msgSend_String(objc_getClass("NSString"), Window.sel_registerName("stringWithUTF8String:"), notificationName);
        objc_msgSend_AddObserver(DefaultCenter, Window.sel_registerName("addObserver:selector:name:object:"),
            _observer, Window.sel_registerName("notify:"), name, window.Handle);
    }

    private static nint DefaultCenter => objc_msgSend(objc_getClass("NSNotificationCenter"), Window.sel_registerName("defaultCenter"));

    public void RemoveObserver()
    {
        if (_observer == 0)
        {
            return;
        }
        objc_msgSend_Object(DefaultCenter, Window.sel_registerName("removeObserver:"), _observer);
        Actions.TryRemove(_observer, out _);
        objc_msgSend(_observer, Window.sel_registerName("release"));
        _observer = 0;
    }

    private static nint RegisterObserverClass()
    {
        var observerClass = objc_allocateClassPair(objc_getClass("NSObject"), "EltadorWindowObserver", 0);
        delegate* unmanaged<nint, nint, nint, void> notify = &Notify;
        class_addMethod(observerClass, Window.sel_registerName("notify:"), (nint)notify, "v@:@");
        objc_registerClassPair(observerClass);
        return observerClass;
    }

    [UnmanagedCallersOnly]
    private static void Notify(nint self, nint selector, nint notification)
    {
        if (Actions.TryGetValue(self, out var action))
        {
            action();
        }
    }

    [LibraryImport(Window.ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_getClass(string name);

    [LibraryImport(Window.ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_allocateClassPair(nint superclass, string name, nint extraBytes);

    [LibraryImport(Window.ObjCLibrary)]
    private static partial void objc_registerClassPair(nint objcClass);

    [LibraryImport(Window.ObjCLibrary, StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.U1)]
    private static partial bool class_addMethod(nint objcClass, nint selector, nint implementation, string types);

    [LibraryImport(Window.ObjCLibrary)]
    private static partial nint objc_msgSend(nint receiver, nint selector);

    [LibraryImport(Window.ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend_Object(nint receiver, nint selector, nint argument);

    [LibraryImport(Window.ObjCLibrary, EntryPoint = "objc_msgSend", StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint objc_msgSend_String(nint receiver, nint selector, string argument);

    [LibraryImport(Window.ObjCLibrary, EntryPoint = "objc_msgSend")]
    private static partial void objc_msgSend_AddObserver(nint receiver, nint selector, nint observer, nint observerSelector, nint name, nint sender);
}
