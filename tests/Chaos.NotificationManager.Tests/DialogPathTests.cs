/*
 * Program started by hand from a terminal without --runService: it shows only the error dialog and
 * ends with the dialog's exit code when the dialog is closed. The program runs as a child process
 * on a terminal (script) and an X server of its own (Xvfb); the test presses Enter on the dialog,
 * which clicks its OK button.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Chaos.NotificationManager.Tests;

public partial class DialogPathTests
{
    [Fact]
    public async Task WithoutRunServiceFromATerminalOnlyTheDialogShowsAndClosingItEndsTheProgram()
    {
        var display = Enumerable.Range(100, 100).First(n => !File.Exists($"/tmp/.X{n}-lock"));
        var dataHome = Directory.CreateTempSubdirectory("notification-center-dialog-").FullName;
        using var xvfb = Process.Start(new ProcessStartInfo("Xvfb", $":{display} -nolisten tcp") { RedirectStandardError = true })!;
        try
        {
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(30);
            while (!File.Exists($"/tmp/.X11-unix/X{display}"))
            {
                Assert.True(DateTime.UtcNow < deadline, "Xvfb did not start.");
                await Task.Delay(50);
            }

            var program = new ProcessStartInfo("script", ["-qec", $"dotnet {Path.Combine(AppContext.BaseDirectory, "Chaos.NotificationManager.dll")}", "/dev/null"])
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["DISPLAY"] = $":{display}", ["XDG_DATA_HOME"] = dataHome }
            };
            using var process = Process.Start(program)!;
            using var stopProgram = new ProcessKiller(process);
            var output = process.StandardOutput.ReadToEndAsync();

            while (!process.HasExited)
            {
                Assert.True(DateTime.UtcNow < deadline, "The dialog did not close.");
                await Task.Delay(500);
                if (!process.HasExited)
                    PressEnterOnDialog($":{display}");
            }

            Assert.Equal(0, process.ExitCode);
            Assert.DoesNotContain("Starting", await output);
            Assert.False(Directory.Exists(Path.Combine(dataHome, "Chaos", "NotificationCenter")));
        }
        finally
        {
            xvfb.Kill();
            await xvfb.WaitForExitAsync();
            File.Delete($"/tmp/.X{display}-lock");
            File.Delete($"/tmp/.X11-unix/X{display}");
            Directory.Delete(dataHome, true);
        }
    }

    /// <summary>
    /// Ends the program (and the terminal it runs on) if it is still running when the test ends.
    /// </summary>
    private sealed class ProcessKiller(Process process) : IDisposable
    {
        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill(entireProcessTree: true);
        }
    }

    /// <summary>
    /// Gives the dialog (the top-level window titled as the program) the focus and presses Enter;
    /// nothing while the display or the dialog is not up yet.
    /// </summary>
    private static unsafe void PressEnterOnDialog(string displayName)
    {
        // Xlib's own error handler ends the process; a window that goes away meanwhile is no error here.
        XSetErrorHandler(&IgnoreError);
        var display = XOpenDisplay(displayName);
        if (display == 0)
            return;

        try
        {
            if (XQueryTree(display, XDefaultRootWindow(display), out _, out _, out var children, out var count) == 0 || children == 0)
                return;

            for (var i = 0; i < count; i++)
            {
                var window = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                if (XFetchName(display, window, out var name) != 0 && Marshal.PtrToStringUTF8(name) == "Chaos Notification Center")
                {
                    XSetInputFocus(display, window, 2, 0);
                    var enter = XKeysymToKeycode(display, 0xff0d);
                    XTestFakeKeyEvent(display, enter, true, 0);
                    XTestFakeKeyEvent(display, enter, false, 0);
                }
            }

            XFree(children);
            XFlush(display);
        }
        finally
        {
            XCloseDisplay(display);
        }
    }

    [UnmanagedCallersOnly]
    private static int IgnoreError(nint display, nint error) => 0;

    [LibraryImport("libX11.so.6")]
    private static unsafe partial nint XSetErrorHandler(delegate* unmanaged<nint, nint, int> handler);

    [LibraryImport("libX11.so.6", StringMarshalling = StringMarshalling.Utf8)]
    private static partial nint XOpenDisplay(string name);

    [LibraryImport("libX11.so.6")]
    private static partial int XCloseDisplay(nint display);

    [LibraryImport("libX11.so.6")]
    private static partial nint XDefaultRootWindow(nint display);

    [LibraryImport("libX11.so.6")]
    private static partial int XQueryTree(nint display, nint window, out nint root, out nint parent, out nint children, out int count);

    [LibraryImport("libX11.so.6")]
    private static partial int XFetchName(nint display, nint window, out nint name);

    [LibraryImport("libX11.so.6")]
    private static partial int XSetInputFocus(nint display, nint window, int revertTo, nint time);

    [LibraryImport("libX11.so.6")]
    private static partial byte XKeysymToKeycode(nint display, nint keysym);

    [LibraryImport("libXtst.so.6")]
    private static partial int XTestFakeKeyEvent(nint display, uint keycode, [MarshalAs(UnmanagedType.Bool)] bool isPress, nint delay);

    [LibraryImport("libX11.so.6")]
    private static partial int XFlush(nint display);

    [LibraryImport("libX11.so.6")]
    private static partial int XFree(nint data);
}
