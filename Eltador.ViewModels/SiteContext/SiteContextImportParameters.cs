using Eltador.SiteContext;

namespace Eltador.ViewModels.SiteContext;

/// <summary>What a site-context import takes: the model's place and the square area around it to import.</summary>
public class SiteContextImportParameters : ObservableObject
{
    /// <summary>The edge of the imported square, in metres.</summary>
    public const double DefaultAreaSize = 500;

    private GeoLocation _currentGeoLocation;
    private GeoLocation _areaCenter;
    private double _areaSize = DefaultAreaSize;
    private double _areaRotation;
    private double _cadModelRotation;
    private bool _importTopography = true;
    private string? _favoriteTooltip;

    /// <summary>Where the model stands.</summary>
    public GeoLocation CurrentGeoLocation
    {
        get => _currentGeoLocation;
        set => SetProperty(ref _currentGeoLocation, value);
    }

    public GeoLocation AreaCenter
    {
        get => _areaCenter;
        set => SetProperty(ref _areaCenter, value);
    }

    public double AreaSize
    {
        get => _areaSize;
        set => SetProperty(ref _areaSize, value);
    }

    /// <summary>Degrees from north.</summary>
    public double AreaRotation
    {
        get => _areaRotation;
        set => SetProperty(ref _areaRotation, value);
    }

    /// <summary>Degrees the model is turned against north.</summary>
    public double CadModelRotation
    {
        get => _cadModelRotation;
        set => SetProperty(ref _cadModelRotation, value);
    }

    public bool ImportTopography
    {
        get => _importTopography;
        set => SetProperty(ref _importTopography, value);
    }

    /// <summary>Names the place the document is georeferenced at, when it is.</summary>
    public string? FavoriteTooltip
    {
        get => _favoriteTooltip;
        set => SetProperty(ref _favoriteTooltip, value);
    }
}
