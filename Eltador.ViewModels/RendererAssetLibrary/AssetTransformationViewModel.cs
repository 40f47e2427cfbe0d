using System.ComponentModel;
using Eltador.ViewModels.Assets;
using GlmSharp;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// The scale (percent) and the rotation about each axis (degrees) typed in for the selected assets
/// or the placeholder; 100 % and 0° are the defaults the reset buttons go back to. A typed value
/// applies to the placeholder being placed, else to the selected assets (each keeps its place); a
/// new placeholder takes the values, a new selection shows the first selected asset's.
/// </summary>
public partial class AssetTransformationViewModel : ObservableObject
{
    private readonly AssetsSceneModel? _assets;
    private float _scaleValue = 100f;
    private float _xRotationValue;
    private float _yRotationValue;
    private float _zRotationValue;
    private bool _isLoading;

    public AssetTransformationViewModel(EltadorScene? scene = null)
    {
        _assets = scene?.Assets;
        if (_assets is not null)
        {
            _assets.SelectedAssetsChanged += (_, _) => Load(_assets.SelectedAssets.OfType<AssetPlaceholder>().FirstOrDefault());
            _assets.PropertyChanged += OnAssetsPropertyChanged;
        }
    }

    public float ScaleValue
    {
        get => _scaleValue;
        set => Apply(SetProperty(ref _scaleValue, Math.Max(value, 0.1f)));
    }

    public float XRotationValue
    {
        get => _xRotationValue;
        set => Apply(SetProperty(ref _xRotationValue, value % 360f));
    }

    public float YRotationValue
    {
        get => _yRotationValue;
        set => Apply(SetProperty(ref _yRotationValue, value % 360f));
    }

    public float ZRotationValue
    {
        get => _zRotationValue;
        set => Apply(SetProperty(ref _zRotationValue, value % 360f));
    }

    private void OnAssetsPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AssetsSceneModel.IsPlaceholderTransformActive) && _assets!.Placeholder is not null)
        {
            Apply(true);
        }
    }

    /// <summary>Gives the placeholder, else the selected assets, the typed scale and rotation (X, then Y, then Z) where they stand.</summary>
    private void Apply(bool changed)
    {
        if (!changed || _isLoading || _assets is null)
        {
            return;
        }
        var turn = dmat4.RotateZ(Radians(ZRotationValue)) * dmat4.Rotate(Radians(YRotationValue), dvec3.UnitY)
            * dmat4.Rotate(Radians(XRotationValue), dvec3.UnitX) * dmat4.Scale(ScaleValue / 100.0);
        AssetPlaceholder[] targets = _assets.Placeholder is { } placeholder ? [placeholder] : [.. _assets.SelectedAssets.OfType<AssetPlaceholder>()];
        foreach (var asset in targets)
        {
            _assets.TransformAsset(asset, dmat4.Translate(asset.Transformation.Column3.xyz) * turn);
        }
    }

    /// <summary>Shows the scale and rotation of an asset's transformation.</summary>
    private void Load(AssetPlaceholder? asset)
    {
        var m = asset?.Transformation ?? default;
        var scale = new dvec3(m.m00, m.m01, m.m02).Length;
        if (scale <= 0)
        {
            return;
        }
        _isLoading = true;
        ScaleValue = (float)Math.Round(scale * 100, 2);
        XRotationValue = Degrees(Math.Atan2(m.m12, m.m22));
        YRotationValue = Degrees(Math.Asin(Math.Clamp(-m.m02 / scale, -1, 1)));
        ZRotationValue = Degrees(Math.Atan2(m.m01, m.m00));
        _isLoading = false;
    }

    private static double Radians(float degrees) => degrees * Math.PI / 180;

    private static float Degrees(double radians) => (float)Math.Round(radians * 180 / Math.PI, 2);
}
