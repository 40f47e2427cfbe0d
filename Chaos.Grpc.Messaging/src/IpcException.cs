/*
 * Exception for the channel that records an IpcStatus and a read-only string context; a missing
 * context becomes an empty dictionary, so Context is never null.
 */
using System.Collections.Generic;

namespace Chaos.Grpc.Messaging;

public class IpcException : Exception
{
    public IpcException(IpcStatus status, string message, IReadOnlyDictionary<string, string>? context = null, Exception? innerException = null) : base(message, innerException)
    {
        Status = status;
        Context = context ?? new Dictionary<string, string>();
    }

    public IpcStatus Status { get; }
    public IReadOnlyDictionary<string, string> Context { get; }
}
