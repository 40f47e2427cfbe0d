namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// The scale (percent) and the rotation about each axis (degrees) typed in for the selected assets
/// or the placeholder; 100 % and 0° are the defaults the reset buttons go back to.
/// </summary>
public partial class AssetTransformationViewModel : ObservableObject
{
    private float _scaleValue = 100f;
    private float _xRotationValue;
    private float _yRotationValue;
    private float _zRotationValue;

    public float ScaleValue
    {
        get => _scaleValue;
        set => SetProperty(ref _scaleValue, Math.Max(value, 0.1f));
    }

    public float XRotationValue
    {
        get => _xRotationValue;
        set => SetProperty(ref _xRotationValue, value % 360f);
    }

    public float YRotationValue
    {
        get => _yRotationValue;
        set => SetProperty(ref _yRotationValue, value % 360f);
    }

    public float ZRotationValue
    {
        get => _zRotationValue;
        set => SetProperty(ref _zRotationValue, value % 360f);
    }
}
