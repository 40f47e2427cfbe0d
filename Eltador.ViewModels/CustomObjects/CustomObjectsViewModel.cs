using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

/// <summary>
/// The objects window: places new lights, sounds and external documents through the CAD, and loads
/// the object selected in the CAD into the edit view model of its kind.
/// </summary>
public class CustomObjectsViewModel
{
    private readonly ICadCustomObjects _cadCustomObjects;
    private readonly ActiveLicenseGuard _licenseGuard;

    public CustomObjectsViewModel(ICadCustomObjects cadCustomObjects, ActiveLicenseGuard licenseGuard)
    {
        _cadCustomObjects = cadCustomObjects;
        _licenseGuard = licenseGuard;
        LightViewModel = new LightEditViewModel(cadCustomObjects);
        SoundViewModel = new SoundEditViewModel(cadCustomObjects);
        ExternalDocumentViewModel = new ExternalDocumentEditViewModel(cadCustomObjects);
        cadCustomObjects.SelectedObjectChanged += OnSelectedObjectChanged;
    }

    public LightEditViewModel LightViewModel { get; }
    public SoundEditViewModel SoundViewModel { get; }
    public ExternalDocumentEditViewModel ExternalDocumentViewModel { get; }

    /// <summary>Raised when a selected object has been loaded into its edit view model.</summary>
    public event EventHandler<EventArgs>? ObjectInitialized;

    /// <summary>Starts the CAD's placing of the object; throws <see cref="License.Services.InactiveLicenseException"/> without a licence.</summary>
    public Task PlaceObject(CustomObject customObject)
    {
        _licenseGuard.EnsureActive();
        return _cadCustomObjects.PlaceNewObjectAsync(customObject);
    }

    private void OnSelectedObjectChanged(object? sender, SelectedObjectChangedEventArgs e)
    {
        var data = e.CustomObjectData;
        if (data is Light light)
        {
            LightViewModel.Load(light);
        }
        else if (data is Sound sound)
        {
            SoundViewModel.Load(sound);
        }
        else if (data is ExternalDocument document)
        {
            ExternalDocumentViewModel.Load(document);
        }
        LightViewModel.IsVisible = data is Light;
        SoundViewModel.IsVisible = data is Sound;
        ExternalDocumentViewModel.IsVisible = data is ExternalDocument;
        if (data is not null)
        {
            ObjectInitialized?.Invoke(this, EventArgs.Empty);
        }
    }
}
