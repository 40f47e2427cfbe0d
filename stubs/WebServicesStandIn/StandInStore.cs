// Stand-in for the product's web services: the in-memory state of every service, and the fixed
// data read from seed.json.
using System.Collections.Concurrent;
using Eltador.Feedback.Client;
using Eltador.Panorama.Dto;
using Eltador.WebStandalone.Dto;
using Newtonsoft.Json.Linq;

namespace WebServicesStandIn;

public sealed class StandInStore
{
    private long _lastFeedbackId;

    public StandInStore(JObject seed)
    {
        Seed = seed;
        Catalogue = new AssetCatalogue((JObject)seed["assetCatalogue"]!);
    }

    public JObject Seed { get; }

    /// <summary>
    /// Uploaded files by slot; null while the slot waits for its upload.
    /// </summary>
    public ConcurrentDictionary<Guid, Blob?> Blobs { get; } = new();

    public ConcurrentDictionary<Guid, OnlinePanorama> OnlinePanoramas { get; } = new();

    /// <summary>
    /// Account panoramas by bearer token, then by panorama guid.
    /// </summary>
    public ConcurrentDictionary<string, ConcurrentDictionary<Guid, AccountPanoramaServerStateData>> AccountPanoramas { get; } = new();

    public ConcurrentDictionary<Guid, PanoramaSlot> PanoramaSlots { get; } = new();

    /// <summary>
    /// Old online panorama to the account panorama it moved to.
    /// </summary>
    public ConcurrentDictionary<Guid, Guid> PanoramaMigrations { get; } = new();

    /// <summary>
    /// Tokens the web-dev account service handed out, to the login they belong to.
    /// </summary>
    public ConcurrentDictionary<string, string> WebDevTokens { get; } = new();

    public ConcurrentDictionary<long, FeedbackRecord> Feedback { get; } = new();

    public ConcurrentQueue<Report> ClickReports { get; } = new();

    public ConcurrentQueue<Report> LanguageReports { get; } = new();

    public ConcurrentDictionary<Guid, Package> Packages { get; } = new();

    public AssetCatalogue Catalogue { get; }

    public long NextFeedbackId() => Interlocked.Increment(ref _lastFeedbackId);

    public bool IsUploaded(Guid blobId) => Blobs.TryGetValue(blobId, out var blob) && blob != null;
}

public sealed class OnlinePanorama(PanoramaMetaData metaData, Guid blobId)
{
    public PanoramaMetaData MetaData { get; } = metaData;
    public Guid BlobId { get; } = blobId;
    public bool IsDeleted { get; set; }
    public int ViewCount { get; set; }
    public string? LastView { get; set; }
}

/// <summary>
/// Upload slots of an account panorama (new, or replacing the one with the same guid).
/// </summary>
public sealed record PanoramaSlot(string Token, Guid ImageBlob, Guid ThumbnailBlob, bool IsReplace);

public sealed record FeedbackRecord(FeedbackData Data, Guid BlobId)
{
    public bool IsFinished { get; set; }
}

/// <summary>
/// A report as it came: the x-api-key header and the body.
/// </summary>
public sealed record Report(string ApiKey, string Body);

public sealed class Package(Guid blobId)
{
    public Guid BlobId { get; set; } = blobId;
    public PackageDetails? Details { get; set; }
    public UserIdentity? Owner { get; set; }
    public string? OwnerToken { get; set; }
    public string? Title { get; set; }
    public string? EltadorVersion { get; set; }
}
