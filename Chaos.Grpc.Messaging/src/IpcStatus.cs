/*
 * Why an IpcClient call did not complete: the channel was already completed, a call failed, or
 * completion aborted a pending wait.
 */
namespace Chaos.Grpc.Messaging;

public enum IpcStatus
{
    Completed,
    Failed,
    Aborted
}
