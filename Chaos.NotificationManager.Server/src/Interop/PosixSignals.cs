/*
 * SigTerm is cancelled when the process receives SIGTERM, which then no longer ends the process
 * at once: the program shuts down through the token instead.
 */
using System.Runtime.InteropServices;

namespace Chaos.NotificationManager.Interop;

public static class PosixSignals
{
    private static readonly CancellationTokenSource SigTermSource = new();

    private static readonly PosixSignalRegistration SigTermRegistration = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
    {
        context.Cancel = true;
        SigTermSource.Cancel();
    });

    public static CancellationToken SigTerm
    {
        get
        {
            GC.KeepAlive(SigTermRegistration);
            return SigTermSource.Token;
        }
    }
}
