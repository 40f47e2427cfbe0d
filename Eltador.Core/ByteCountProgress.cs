namespace Eltador;

/// <summary>
/// Progress of a transfer: bytes done so far out of the whole length.
/// </summary>
public readonly record struct ByteCountProgress(long CompletedLength, long TotalLength);
