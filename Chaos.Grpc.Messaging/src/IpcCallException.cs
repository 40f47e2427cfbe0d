/*
 * Carries the numeric error code of a failed call; the status is always Failed, alongside message
 * and context.
 */
using System.Collections.Generic;

namespace Chaos.Grpc.Messaging;

public class IpcCallException : IpcException
{
    public IpcCallException(int code, string message, IReadOnlyDictionary<string, string>? context = null, Exception? innerException = null) : base(IpcStatus.Failed, message, context, innerException) => Code = code;

    public int Code { get; }
}
