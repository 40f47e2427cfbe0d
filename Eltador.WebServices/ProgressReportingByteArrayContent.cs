/*
 * Writes a byte array to the request body in 64 KiB slices and reports the running total after
 * each write. It states its length up front, so the request can carry a Content-Length.
 */
using System.Net;

namespace Eltador.WebServices;

/// <summary>
/// Sends a byte array in chunks and reports the bytes sent after each chunk.
/// </summary>
public class ProgressReportingByteArrayContent : HttpContent
{
    private const int ChunkSize = 64 * 1024;

    private readonly byte[] _content;
    private readonly IProgress<ByteCountProgress>? _progress;

    public ProgressReportingByteArrayContent(byte[] content, IProgress<ByteCountProgress>? progress)
    {
        _content = content;
        _progress = progress;
    }

    /// <summary>
    /// The overload without a token delegates with CancellationToken.None, so that write cannot be
    /// cancelled.
    /// </summary>
    protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context) =>
        SerializeToStreamAsync(stream, context, CancellationToken.None);

    protected override async Task SerializeToStreamAsync(Stream stream, TransportContext? context,
        CancellationToken cancellationToken)
    {
        // E.g. 150,000 bytes are written as 65,536, 65,536 and 18,928 bytes, reporting 65,536,
        // 131,072 and 150,000 of 150,000. An empty array writes and reports nothing.
        for (int offset = 0; offset < _content.Length; offset += ChunkSize)
        {
            int count = Math.Min(ChunkSize, _content.Length - offset);
            await stream.WriteAsync(_content.AsMemory(offset, count), cancellationToken).ConfigureAwait(false);
            _progress?.Report(new ByteCountProgress(offset + count, _content.Length));
        }
    }

    protected override bool TryComputeLength(out long length)
    {
        length = _content.Length;
        return true;
    }
}
