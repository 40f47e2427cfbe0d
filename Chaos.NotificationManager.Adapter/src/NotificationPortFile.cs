/*
 * The file through which products find the service: it holds the service's loopback port as
 * decimal text, and exists while the service runs. Its default place is
 * <LocalApplicationData>/Chaos/NotificationCenter/run/port.
 */
using System.Globalization;

namespace Chaos.NotificationManager.Adapter;

public sealed class NotificationPortFile : IAsyncDisposable
{
    public static string DefaultPath { get; } = System.IO.Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "Chaos", "NotificationCenter", "run", "port");

    private NotificationPortFile(string path) => Path = path;

    public string Path { get; }

    /// <summary>
    /// Writes the port; disposing the result deletes the file.
    /// </summary>
    public static async Task<NotificationPortFile> CreateAsync(uint port, string? path = null)
    {
        path ??= DefaultPath;
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
        await File.WriteAllTextAsync(path, port.ToString(CultureInfo.InvariantCulture)).ConfigureAwait(false);
        return new NotificationPortFile(path);
    }

    /// <summary>
    /// The port the running service wrote, or null when there is none.
    /// </summary>
    public static uint? TryReadPort(string? path = null)
    {
        try
        {
            return uint.TryParse(File.ReadAllText(path ?? DefaultPath).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var port) ? port : null;
        }
        catch (IOException)
        {
            return null;
        }
    }

    public ValueTask DisposeAsync()
    {
        File.Delete(Path);
        return ValueTask.CompletedTask;
    }
}
