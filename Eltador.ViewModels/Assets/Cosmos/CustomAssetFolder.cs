using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Eltador.Cad.Assets;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>
/// The custom asset library on disk: one folder per asset holding <c>asset.json</c> (id, name,
/// description, category, creation time, outline) and its thumbnail image. The custom asset editor
/// and its batch import write this layout into their output folder.
/// </summary>
public partial class CustomAssetFolder : IAssetStaticData
{
    public const string AssetFileName = "asset.json";
    public const string ThumbnailFileName = "thumbnail.png";

    /// <summary>Assets created this recently count as new.</summary>
    public static readonly TimeSpan NewAssetAge = TimeSpan.FromDays(14);

    private readonly Dictionary<Guid, CustomAssetRecord> _records = new();

    public CustomAssetFolder(string directory)
    {
        Directory = directory;
    }

    public string Directory { get; }

    /// <summary>Reads every asset of the folder; a folder that does not exist throws DirectoryNotFoundException.</summary>
    public IReadOnlyList<AssetViewModel> ReadAssets(CancellationToken cancellationToken = default)
    {
        var assets = new List<AssetViewModel>();
        foreach (var file in System.IO.Directory.EnumerateFiles(Directory, AssetFileName, SearchOption.AllDirectories))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var record = JsonSerializer.Deserialize<CustomAssetRecord>(File.ReadAllText(file));
            if (record is null || record.Id == Guid.Empty)
            {
                continue;
            }
            var folder = Path.GetDirectoryName(file)!;
            lock (_records)
            {
                _records[record.Id] = record;
            }
            var thumbnailPath = Path.Combine(folder, ThumbnailFileName);
            var thumbnail = File.Exists(thumbnailPath) ? SKBitmap.Decode(thumbnailPath) : null;
            var isNew = DateTimeOffset.UtcNow - record.Created < NewAssetAge;
            var variant = new VariantViewModel(record.Id, record.Name, record.Description, thumbnail, isNew, this);
            assets.Add(new AssetViewModel(record.Id, AssetSourceType.Custom, CategoryId(record.Category), [variant]));
        }
        return assets.OrderBy(asset => asset.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
    }

    public string GetName(Guid variantId) => Record(variantId).Name;

    /// <summary>The category name the asset's record gives.</summary>
    public string CategoryName(AssetViewModel asset) => Record(asset.AssetId).Category?.Trim() ?? string.Empty;

    public Task<AssetOutline> GetOutlineAsync(Guid variantId)
    {
        var record = Record(variantId);
        return Task.FromResult(new AssetOutline
        {
            Points = record.Points.Select(p => new vec3(p[0], p[1], p[2])).ToArray(),
            TriangleIndices = record.Triangles,
        });
    }

    /// <summary>The id a category name stands under (the same name always gives the same id).</summary>
    public static Guid? CategoryId(string? category) =>
        string.IsNullOrWhiteSpace(category) ? null : new Guid(MD5.HashData(Encoding.UTF8.GetBytes(category.Trim().ToLowerInvariant())));

    /// <summary>Writes an asset in this layout (the editor's side of the format).</summary>
    public static string WriteAsset(string outputDirectory, CustomAssetRecord record, byte[]? thumbnailPng)
    {
        var folder = Path.Combine(outputDirectory, record.Id.ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, AssetFileName), JsonSerializer.Serialize(record, new JsonSerializerOptions { WriteIndented = true }));
        if (thumbnailPng is not null)
        {
            File.WriteAllBytes(Path.Combine(folder, ThumbnailFileName), thumbnailPng);
        }
        return folder;
    }

    private CustomAssetRecord Record(Guid id)
    {
        lock (_records)
        {
            return _records.TryGetValue(id, out var record) ? record : throw new KeyNotFoundException($"No custom asset {id} in {Directory}.");
        }
    }
}

/// <summary>The content of a custom asset's <c>asset.json</c>.</summary>
public partial record CustomAssetRecord
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public string? Description { get; init; }
    public string? Category { get; init; }
    public DateTimeOffset Created { get; init; }
    public float[][] Points { get; init; } = [];
    public int[] Triangles { get; init; } = [];
}
