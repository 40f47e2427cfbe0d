/*
 * Carries the parsed image request to handlers. It is null when the message had no usable payload.
 */
using System;

namespace Eltador.Views.Veras;

public class VerasImageRequestEventArgs : EventArgs
{
    public VerasImageRequestEventArgs(VerasImageRequest? request)
    {
        Request = request;
    }

    public VerasImageRequest? Request { get; }
}
