using System.Windows.Input;
using Eltador.Cad.Materials;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Materials.Textures;

/// <summary>
/// A texture of a material (albedo, roughness, height, opacity): the image file, its preview, and
/// how it lies on the faces. Changes go to the material through the owner's callback.
/// </summary>
public abstract class TextureSlotBase : ObservableObject
{
    public const string ImageFileFilter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.tga;*.tif;*.tiff";

    private readonly Action _onChanged;
    private TextureSource? _source;
    private string? _filePath;
    private SKBitmap? _preview;
    private double _width = 1;
    private double _height = 1;
    private double _rotation;
    private TransformationStyle _transformationStyle = TransformationStyle.Metric;
    private TextureCoordinateSystem _coordinateSystem;
    private bool _useAlbedoTransformation;
    private bool _showAllWhiteAlphaChannelWarning;

    protected TextureSlotBase(Action onChanged)
    {
        _onChanged = onChanged;
        IsEnabled = new MaterialProperty<bool>(false, false, onChanged);
        Brightness = new MaterialProperty<double>(100, 100, onChanged);
        Invert = new MaterialProperty<bool>(false, false, onChanged);
        ResetTextureTransformation = new RelayCommand(_ =>
        {
            Width = 1;
            Height = 1;
            Rotation = 0;
        });
    }

    public MaterialProperty<bool> IsEnabled { get; }

    /// <summary>The same value as <see cref="IsEnabled"/>, under the name some editors bind.</summary>
    public MaterialProperty<bool> Enabled => IsEnabled;

    /// <summary>The texture's brightness in percent, as the texture settings show it.</summary>
    public MaterialProperty<double> Brightness { get; }
    public MaterialProperty<bool> Invert { get; }
    public TextureSlotSettings Settings { get; } = new();
    public TextureState Texture { get; } = new();
    public ICommand ResetTextureTransformation { get; }

    public string? FilePath
    {
        get => _filePath;
        private set => SetProperty(ref _filePath, value);
    }

    public SKBitmap? Preview
    {
        get => _preview;
        private set => SetProperty(ref _preview, value);
    }

    public bool HasTexture => _source is not null;

    /// <summary>The texture's width in metres on the face; a size of 0 or less is refused (the box shows the error).</summary>
    public double Width
    {
        get => _width;
        set => SetAndWrite(ref _width, Positive(value));
    }

    public double Height
    {
        get => _height;
        set => SetAndWrite(ref _height, Positive(value));
    }

    /// <summary>The texture's rotation in radians.</summary>
    public double Rotation
    {
        get => _rotation;
        set => SetAndWrite(ref _rotation, value);
    }

    public TransformationStyle TransformationStyle
    {
        get => _transformationStyle;
        set => SetAndWrite(ref _transformationStyle, value);
    }

    public TextureCoordinateSystem CoordinateSystem
    {
        get => _coordinateSystem;
        set => SetAndWrite(ref _coordinateSystem, value);
    }

    public virtual bool CanUseAlbedoTransformation => false;

    public bool UseAlbedoTransformation
    {
        get => _useAlbedoTransformation;
        set => SetAndWrite(ref _useAlbedoTransformation, value);
    }

    public bool HoldsVideoTexture { get; private set; }
    public virtual bool SupportsBrightness => true;
    public virtual bool SupportsCoordinateSystem => false;

    /// <summary>Set when an opacity image's alpha channel is all white, so it would show nothing.</summary>
    public bool ShowAllWhiteAlphaChannelWarning
    {
        get => _showAllWhiteAlphaChannelWarning;
        private set => SetProperty(ref _showAllWhiteAlphaChannelWarning, value);
    }

    public string GetTextureSourceSelectionFilter() => ImageFileFilter;

    /// <summary>The folder of the slot's image file, left as it is when the image has no file.</summary>
    public void GetFileSystemLocationOfCurrentTexture(ref string? location)
    {
        if (!string.IsNullOrEmpty(FilePath))
        {
            location = Path.GetDirectoryName(FilePath);
        }
    }

    /// <summary>
    /// Loads an image file into the slot. When the slot already holds an image, <paramref name="confirmReplace"/>
    /// is asked first and a "no" keeps it. Throws <see cref="NotSupportedException"/> for a file that is no image.
    /// </summary>
    public async Task SetTextureInteractivelyAsync(string path, Func<Task<bool>>? confirmReplace, CancellationToken cancellationToken)
    {
        if (HasTexture && confirmReplace is not null && !await confirmReplace())
        {
            return;
        }
        var bitmap = await Task.Run(() => SKBitmap.Decode(path), cancellationToken)
            ?? throw new NotSupportedException($"'{path}' is not a supported image.");
        cancellationToken.ThrowIfCancellationRequested();
        SetImage(new FilepathTextureSource { Filepath = path, FilenameHint = Path.GetFileName(path) }, path, bitmap);
        IsEnabled.Load(true);
        _onChanged();
    }

    public void RemoveTexture()
    {
        SetImage(null, null, null);
        IsEnabled.Load(false);
        _onChanged();
    }

    /// <summary>Shows the texture read from the material.</summary>
    public void Load(Texture? texture)
    {
        var source = texture switch
        {
            ImageTexture image => image.ImageSource,
            VideoTexture video => video.ThumbnailSource,
            _ => null,
        };
        // An image the CAD hands as pixels or file content names its file in the hint.
        var path = (source as FilepathTextureSource)?.Filepath ?? source?.FilenameHint;
        SetImage(source, path, DecodePreview(source));
        HoldsVideoTexture = texture is VideoTexture;
        IsEnabled.Load(source is not null);
        Brightness.Load((texture?.Brightness ?? 1) * 100);
        Invert.Load(texture?.IsInverted ?? false);
        if (texture?.Transformation is ExplicitTransformation { Transformation: var m })
        {
            _width = Math.Sqrt(m.m00 * m.m00 + m.m01 * m.m01);
            _height = Math.Sqrt(m.m10 * m.m10 + m.m11 * m.m11);
            _rotation = Math.Atan2(m.m01, m.m00);
        }
        RaisePropertyChanged(nameof(Width));
        RaisePropertyChanged(nameof(Height));
        RaisePropertyChanged(nameof(Rotation));
    }

    /// <summary>The texture the slot describes, or null when it holds no image or is switched off.</summary>
    public ImageTexture? ToTexture(SlotSource slot)
    {
        if (_source is null || !IsEnabled.ActiveValue)
        {
            return null;
        }
        var (sin, cos) = Math.SinCos(_rotation);
        return new ImageTexture
        {
            Slot = slot,
            ImageSource = _source,
            Brightness = Brightness.ActiveValue / 100,
            IsInverted = Invert.ActiveValue,
            Transformation = new ExplicitTransformation
            {
                Transformation = new dmat3(new dvec3(_width * cos, _width * sin, 0), new dvec3(-_height * sin, _height * cos, 0), new dvec3(0, 0, 1)),
            },
        };
    }

    private void SetImage(TextureSource? source, string? path, SKBitmap? preview)
    {
        _source = source;
        FilePath = path;
        Preview = preview;
        Texture.IsLoaded = source is not null;
        ShowAllWhiteAlphaChannelWarning = preview is not null && IsAlphaAllWhite(preview);
        RaisePropertyChanged(nameof(HasTexture));
    }

    protected virtual bool IsAlphaAllWhite(SKBitmap bitmap) => false;

    private static SKBitmap? DecodePreview(TextureSource? source) => source switch
    {
        FilepathTextureSource { Filepath: var path } when File.Exists(path) => SKBitmap.Decode(path),
        FileContentTextureSource { Content: var content } => SKBitmap.Decode(content),
        BitmapTextureSource { FilenameHint: var path } when File.Exists(path) => SKBitmap.Decode(path),
        _ => null,
    };

    private static double Positive(double size) =>
        size > 0 ? size : throw new ArgumentOutOfRangeException(nameof(size), size, "A texture's size must be greater than 0.");

    private void SetAndWrite<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? name = null)
    {
        if (SetProperty(ref field, value, name))
        {
            _onChanged();
        }
    }
}

/// <summary>A plain image slot (roughness, height).</summary>
public class TextureSlot(Action onChanged) : TextureSlotBase(onChanged);

/// <summary>The albedo image slot.</summary>
public class AlbedoTextureSlot(Action onChanged) : TextureSlotBase(onChanged)
{
    public override bool SupportsCoordinateSystem => true;
}

/// <summary>A slot that may take the albedo texture's placement instead of its own.</summary>
public class AlbedoAwareTextureSlot(Action onChanged) : TextureSlotBase(onChanged)
{
    public override bool CanUseAlbedoTransformation => true;
}

/// <summary>An opacity image slot: warns when the image's alpha channel is all white.</summary>
public class OpacityTextureSlot(Action onChanged) : TextureSlotBase(onChanged)
{
    public override bool CanUseAlbedoTransformation => true;

    protected override bool IsAlphaAllWhite(SKBitmap bitmap) =>
        bitmap.AlphaType != SKAlphaType.Opaque && bitmap.Pixels.All(p => p.Alpha == 255);
}
