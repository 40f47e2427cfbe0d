using System.Text.Json;
using Eltador.FileSystem;
using Eltador.Panorama.Dto;

namespace Eltador.ViewModels.Panorama;

/// <summary>
/// A panorama kept on this machine: its image file and how it was made. One uploaded before
/// accounts carries the view key of that upload and is ready to move to the account.
/// </summary>
public sealed record LocalPanorama(Guid Id, string ProjectName, DateTime TimeOfCreation, bool IsStereo, int Width, int Height, string ImagePath,
                                   PanoramaCamera? Camera = null, Guid? OnlineViewKey = null, string? OnlineDeleteLink = null);

/// <summary>
/// The record of the panoramas kept on this machine, and of the galleries uploaded before accounts,
/// in a JSON file beside the user's data.
/// </summary>
public sealed class LocalPanoramas(string filePath)
{
    private readonly object _lock = new();

    public LocalPanoramas(IApplicationDirectories directories) : this(Path.Combine(directories.LocalUserData, "Panoramas.json"))
    {
    }

    public IReadOnlyList<LocalPanorama> Panoramas => Read().Panoramas;

    public IReadOnlyList<PanoramaTour> Galleries => Read().Galleries;

    public void Add(LocalPanorama panorama) => Change(r => r.Panoramas.Add(panorama));

    /// <summary>Puts <paramref name="panorama"/> in place of the entry with its id.</summary>
    public void Update(LocalPanorama panorama) => Change(r => r.Panoramas = r.Panoramas.Select(p => p.Id == panorama.Id ? panorama : p).ToList());

    /// <summary>Drops the entry; with <paramref name="deleteImage"/> its image file goes too.</summary>
    public void Remove(Guid id, bool deleteImage)
    {
        LocalPanorama? removed = null;
        Change(r =>
        {
            removed = r.Panoramas.FirstOrDefault(p => p.Id == id);
            r.Panoramas.RemoveAll(p => p.Id == id);
        });
        if (deleteImage && removed != null && File.Exists(removed.ImagePath))
        {
            File.Delete(removed.ImagePath);
        }
    }

    private void Change(Action<Record> change)
    {
        lock (_lock)
        {
            var record = Read();
            change(record);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            File.WriteAllText(filePath, JsonSerializer.Serialize(record));
        }
    }

    private Record Read()
    {
        lock (_lock)
        {
            return File.Exists(filePath) ? JsonSerializer.Deserialize<Record>(File.ReadAllText(filePath)) ?? new Record() : new Record();
        }
    }

    private sealed class Record
    {
        public List<LocalPanorama> Panoramas { get; set; } = [];

        public List<PanoramaTour> Galleries { get; set; } = [];
    }
}
