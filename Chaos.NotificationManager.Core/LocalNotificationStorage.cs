/*
 * Stores the notifications as JSON in <LocalApplicationData>/Chaos/NotificationCenter/notifications.json.
 * A file that can't be read is logged and treated as empty.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Chaos.Diagnostics;
using Chaos.FileSystem;

namespace Chaos.NotificationManager;

/// <summary>
/// Reads and writes the whole NotificationStore through the injected file system, at the
/// constructor's path or else DefaultPath. Load returns null both for a missing file and for one
/// failing with an IOException or JsonException, so the caller cannot tell these apart; other
/// exceptions propagate. Save serializes every notification and cursor and overwrites the file.
/// </summary>
public sealed class LocalNotificationStorage(IFileSystemProvider fileSystem, ILogSource logger, string? path = null) : INotificationStorage
{
    public static string DefaultPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "Chaos", "NotificationCenter", "notifications.json");

    /// <summary>
    /// Enums such as LocalState and Severity are written by name rather than number.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { Converters = { new JsonStringEnumConverter() } };

    private readonly string _path = path ?? DefaultPath;

    public NotificationStore? Load()
    {
        if (!fileSystem.Exists(_path))
            return null;

        try
        {
            return JsonSerializer.Deserialize<NotificationStore>(fileSystem.ReadAllText(_path), JsonOptions);
        }
        catch (Exception e) when (e is IOException or JsonException)
        {
            logger.Error(e, $"Failed to read the notifications from '{_path}'.");
            return null;
        }
    }

    public void Save(NotificationStore store) => fileSystem.WriteAllText(_path, JsonSerializer.Serialize(store, JsonOptions));
}
