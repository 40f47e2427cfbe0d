// Stand-in for the native renderer's capture API: it "renders" the active video path as plain
// grey frames, Duration × FramesPerSecond of them, on a worker thread, reporting progress and the
// result code the way the renderer does. A .png file name gets a PNG sequence (name_00000.png, …);
// any other file gets a text record of the frames it would have encoded (no video encoder here).
using System.IO.Compression;
using System.Text;

namespace Eltador.RendererApi.StandIn;

public sealed class CaptureApi : ICaptureApi
{
    private CancellationTokenSource? _running;

    public uint FramesPerSecond { get; set; } = 30;

    public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(1);

    public int Width { get; set; } = 64;

    public int Height { get; set; } = 36;

    public EltadorResult StartVideoCapturing(string fileName, Action<int> finished, Action<float> progress, out IDisposable scope)
    {
        scope = new MemoryStream(); // nothing to keep alive: the file name is copied
        if (string.IsNullOrEmpty(fileName) || FramesPerSecond == 0)
            return EltadorResult.InvalidParameter;
        if (_running is not null)
            return EltadorResult.InvalidOperation;

        var cts = _running = new CancellationTokenSource();
        var frames = (int)Math.Ceiling(Duration.TotalSeconds * FramesPerSecond);
        Task.Run(() =>
        {
            var result = EltadorResult.Success;
            try
            {
                var record = new StringBuilder();
                for (var i = 0; i < frames; i++)
                {
                    if (cts.IsCancellationRequested)
                    {
                        result = EltadorResult.Cancel;
                        break;
                    }
                    if (fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                        File.WriteAllBytes(FrameFileName(fileName, i), GreyPng(Width, Height, (byte)(255 * i / Math.Max(1, frames - 1))));
                    else
                        record.AppendLine($"frame {i} at {TimeSpan.FromSeconds((double)i / FramesPerSecond)} {Width}x{Height}");
                    progress((float)(i + 1) / frames);
                }
                if (result == EltadorResult.Success && !fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                    File.WriteAllText(fileName, record.ToString());
            }
            catch (IOException)
            {
                result = EltadorResult.Error;
            }
            _running = null;
            finished((int)result);
        });
        return EltadorResult.Success;
    }

    public EltadorResult StopCapturing()
    {
        if (_running is not { } cts)
            return EltadorResult.InvalidOperation;
        cts.Cancel();
        return EltadorResult.Success;
    }

    /// <summary>"movie.png" gives "movie_00000.png", "movie_00001.png", …</summary>
    public static string FrameFileName(string fileName, int frame) =>
        Path.Combine(Path.GetDirectoryName(fileName) ?? "", $"{Path.GetFileNameWithoutExtension(fileName)}_{frame:00000}.png");

    private static byte[] GreyPng(int width, int height, byte grey)
    {
        var raw = new byte[(width + 1) * height];
        for (var y = 0; y < height; y++)
            Array.Fill(raw, grey, y * (width + 1) + 1, width); // each row: filter byte 0, then the pixels
        using var compressed = new MemoryStream();
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Fastest, leaveOpen: true))
            zlib.Write(raw);
        using var png = new MemoryStream();
        png.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        var header = new byte[13];
        BigEndian(header, 0, width);
        BigEndian(header, 4, height);
        header[8] = 8; // bit depth; colour type 0 (grey), default compression, filter and interlace
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", compressed.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        var length = new byte[4];
        BigEndian(length, 0, data.Length);
        png.Write(length);
        var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        png.Write(typeAndData);
        var crc = new byte[4];
        BigEndian(crc, 0, (int)Crc32(typeAndData));
        png.Write(crc);
    }

    private static void BigEndian(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    private static uint Crc32(byte[] data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
}
