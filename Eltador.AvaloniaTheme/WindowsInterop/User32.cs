/*
 * P/Invoke declarations into user32.dll for reading the cursor position and key state and for
 * showing or focusing a native window by handle. Each Boolean result is marshalled from the Win32
 * BOOL.
 */
using System.Runtime.InteropServices;

namespace Eltador.AvaloniaTheme.WindowsInterop;

/// <summary>The Win32 calls the views make on Windows (user32.dll); callers check the OS first.</summary>
public static class User32
{
    /// <summary>
    /// Sequential layout keeps the two ints in the order of the Win32 POINT that GetCursorPos fills
    /// in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }

    public enum CmdShow
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1,
        SW_SHOW = 5,
        SW_RESTORE = 9,
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GetCursorPos(ref POINT point);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindow(IntPtr hWnd, CmdShow command);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// In the returned short, the high bit is set while the key is down and the low bit gives its
    /// toggle state.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern short GetKeyState(int virtualKey);
}
