using Eltador.Panorama.Client;
using Eltador.Panorama.Dto;
using Eltador.ViewModels.Panorama;
using SkiaSharp;

namespace Eltador.ViewModels.Uploads;

/// <summary>
/// A panorama of the upload list: one kept on this machine (perhaps uploaded before accounts, then
/// ready to move to the account) or one in the account's cloud. It uploads, replaces, deletes,
/// removes from the cloud and saves its image.
/// </summary>
public sealed class PanoramaViewModel : ObservableObject
{
    private const int ThumbnailWidth = 384;

    private readonly IPanoramaClient _client;
    private readonly LocalPanoramas _localPanoramas;
    private readonly Func<string?> _userId;
    private LocalPanorama? _local;
    private AccountPanoramaServerStateData? _cloud;
    private bool _isUploading;
    private double _uploadProgress;
    private byte[]? _thumbnail;
    private SKBitmap? _qrCode;

    internal PanoramaViewModel(IPanoramaClient client, LocalPanoramas localPanoramas, Func<string?> userId, LocalPanorama? local, AccountPanoramaServerStateData? cloud)
    {
        _client = client;
        _localPanoramas = localPanoramas;
        _userId = userId;
        _local = local;
        _cloud = cloud;
    }

    /// <summary>Raised once the local panorama is deleted.</summary>
    public event EventHandler? Deleted;

    public string Project => _cloud?.ProjectName ?? _local!.ProjectName;

    public DateTime TimeOfCreation => _cloud?.CreatedAt ?? _local!.TimeOfCreation;

    public DateTime TimeOfCreationLocal => TimeOfCreation.ToLocalTime();

    public int Width => _cloud?.Width ?? _local!.Width;

    public int Height => _cloud?.Height ?? _local!.Height;

    public string Resolution => $"{Width} x {Height}";

    public bool IsStereo => _cloud?.IsStereo ?? _local!.IsStereo;

    public PanoramaCamera? Camera => _cloud?.Camera ?? _local!.Camera;

    public bool IsInCloud => _cloud != null;

    public Guid? CloudGuid => _cloud?.PanoramaGuid;

    public string? ViewLink => _cloud?.ViewLink;

    public string ViewId => (_cloud?.AccountViewGuid ?? _local!.Id).ToString();

    /// <summary>An account panorama whose image the service has not stored yet.</summary>
    public bool IsProcessing => _cloud != null && string.IsNullOrEmpty(_cloud.ImageDownloadUrl);

    /// <summary>Uploaded before accounts: it waits to be moved to the account and cannot be changed meanwhile.</summary>
    public bool ShowMigrationIndicator => _local?.OnlineViewKey != null;

    public bool ModificationsEnabled => !ShowMigrationIndicator;

    /// <summary>No renderer camera is handed to the list, so the panoramas cannot fly to their places.</summary>
    public bool CanFlyToPosition => false;

    public bool IsUploading
    {
        get => _isUploading;
        private set => SetProperty(ref _isUploading, value);
    }

    /// <summary>The part of the image uploaded, 0 to 1.</summary>
    public double UploadProgress
    {
        get => _uploadProgress;
        private set => SetProperty(ref _uploadProgress, value);
    }

    public byte[]? Thumbnail
    {
        get => _thumbnail;
        private set => SetProperty(ref _thumbnail, value);
    }

    public SKBitmap? QRCode => ViewLink == null ? null : _qrCode ??= PanoramaUtils.CreateQrCode(ViewLink);

    internal LocalPanorama? Local => _local;

    /// <summary>In the cloud, or uploaded before accounts (with a link to delete that upload).</summary>
    public bool CanRemoveFromCloud() => !IsProcessing && (IsInCloud || _local?.OnlineDeleteLink != null);

    public PanoramaViewModel Clone() => new(_client, _localPanoramas, _userId, _local, _cloud) { _thumbnail = _thumbnail };

    /// <summary>Moves the local panorama to the account's cloud.</summary>
    public async Task UploadAsync()
    {
        if (_local == null)
        {
            throw new InvalidOperationException("The panorama is in the cloud already.");
        }

        IsUploading = true;
        try
        {
            var target = await _client.RequestAccountPanoramaUploadAsync();
            await UploadImagesAsync(target, new Progress<ByteCountProgress>(p => UploadProgress = (double)p.CompletedLength / p.TotalLength));
            var state = await _client.FinishAccountPanoramaUploadAsync(new AccountPanoramaMetaData
            {
                PanoramaGuid = target.Guid, Title = _local.ProjectName, ProjectName = _local.ProjectName, Width = _local.Width, Height = _local.Height,
                Camera = _local.Camera, CreatedAt = _local.TimeOfCreation, IsStereo = _local.IsStereo, UserId = _userId(),
            });
            BecomeCloudPanorama(state);
        }
        finally
        {
            IsUploading = false;
        }
    }

    /// <summary>Deletes the local panorama and its image; one in the cloud stays.</summary>
    public void DeletePanorama()
    {
        if (_local == null || IsInCloud)
        {
            return;
        }

        _localPanoramas.Remove(_local.Id, deleteImage: true);
        Deleted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Removes the account panorama, or the upload made before accounts, from the cloud.</summary>
    public async Task RemoveFromCloudAsync()
    {
        if (_cloud != null)
        {
            await _client.DeleteAccountPanoramaAsync(_cloud.PanoramaGuid);
            Deleted?.Invoke(this, EventArgs.Empty);
        }
        else if (_local?.OnlineDeleteLink != null)
        {
            await _client.DeleteOnlinePanoramaAsync(_local.OnlineDeleteLink);
            _local = _local with { OnlineViewKey = null, OnlineDeleteLink = null };
            _localPanoramas.Update(_local);
            RaisePropertyChanged(string.Empty);
        }
    }

    /// <summary>Saves the image in the format of the file's extension; false when it could not.</summary>
    public async Task<bool> SaveToFileAsync(string? path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        try
        {
            using var bitmap = SKBitmap.Decode(await ReadImageAsync()) ?? throw new InvalidDataException("The panorama image could not be read.");
            await using var stream = File.Create(path);
            var format = PanoramaUtils.FilepathToFormat(path);
            if (format == SKEncodedImageFormat.Bmp)
            {
                using var bgra = bitmap.Copy(SKColorType.Bgra8888);
                PanoramaUtils.WriteBmpToStream(stream, bgra.Bytes, bgra.Width, bgra.Height);
                return true;
            }
            return bitmap.Encode(stream, format, 100);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidDataException or HttpRequestException)
        {
            return false;
        }
    }

    /// <summary>Loads the thumbnail: the account's, or one made from the local image.</summary>
    public async Task LoadThumbnailAsync()
    {
        try
        {
            Thumbnail = _cloud?.ThumbnailDownloadUrl is { Length: > 0 } url ? await _client.DownloadImageAsync(url)
                      : _local != null && File.Exists(_local.ImagePath) ? CreateThumbnail(await File.ReadAllBytesAsync(_local.ImagePath))
                      : null;
        }
        catch (Exception e) when (e is IOException or InvalidDataException or HttpRequestException)
        {
            Thumbnail = null;
        }
    }

    /// <summary>Uploads the image (with progress) and its thumbnail to the places the service gave.</summary>
    internal async Task UploadImagesAsync(AccountPanoramaUploadData target, IProgress<ByteCountProgress> progress)
    {
        var image = await ReadImageAsync();
        await _client.UploadPanoramaImageAsync(image, target.ImageUploadUrl, progress, CancellationToken.None);
        await _client.UploadPanoramaImageAsync(Thumbnail ?? CreateThumbnail(image), target.ThumbnailUploadUrl, new Progress<ByteCountProgress>(), CancellationToken.None);
    }

    /// <summary>After an upload or replace: the panorama is the account's, and no longer kept on this machine.</summary>
    internal void BecomeCloudPanorama(AccountPanoramaServerStateData state)
    {
        if (_local != null)
        {
            _localPanoramas.Remove(_local.Id, deleteImage: false);
        }
        _cloud = state;
        _qrCode = null;
        RaisePropertyChanged(string.Empty);
    }

    private async Task<byte[]> ReadImageAsync() =>
        _cloud != null ? await _client.DownloadImageAsync(_cloud.ImageDownloadUrl) : await File.ReadAllBytesAsync(_local!.ImagePath);

    internal static byte[] CreateThumbnail(byte[] image)
    {
        using var bitmap = SKBitmap.Decode(image) ?? throw new InvalidDataException("The panorama image could not be read.");
        var height = Math.Max(1, bitmap.Height * ThumbnailWidth / Math.Max(1, bitmap.Width));
        using var small = bitmap.Resize(new SKImageInfo(ThumbnailWidth, height), SKFilterQuality.Medium);
        using var data = small.Encode(SKEncodedImageFormat.Jpeg, 85);
        return data.ToArray();
    }
}
