/*
 * Edits a selected sound through four properties that start at the Sound defaults. Load copies a
 * sound's values in while _isLoading makes Edited ignore the resulting callbacks, so loading never
 * writes back to the CAD. Until the first Load, CurrentObject is null and no write happens.
 */
using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

public class SoundEditViewModel : CustomObjectEditViewModel
{
    /// <summary>
    /// Set only inside Load; the finally block clears it even if a setter throws.
    /// </summary>
    private bool _isLoading;

    public SoundEditViewModel(ICadCustomObjects cadCustomObjects) : base(cadCustomObjects)
    {
        var defaults = CustomObjectDefaults.Sound;
        Volume = new(defaults.Volume, defaults.Volume, Edited);
        DistanceAtFullVolume = new(defaults.DistanceAtFullVolume, defaults.DistanceAtFullVolume, Edited);
        DistanceAtZeroVolume = new(defaults.DistanceAtZeroVolume, defaults.DistanceAtZeroVolume, Edited);
        // The default path is null, so CanSetToDefault is true whenever a path is set.
        SoundFileFullPath = new(null, null, Edited);
    }

    public CustomObjectProperty<double> Volume { get; }
    public CustomObjectProperty<double> DistanceAtFullVolume { get; }
    public CustomObjectProperty<double> DistanceAtZeroVolume { get; }
    public CustomObjectProperty<string?> SoundFileFullPath { get; }

    /// <summary>
    /// Once true, it stays true; later loads only overwrite the values.
    /// </summary>
    public bool IsLoaded { get; private set; }

    public void Load(Sound sound)
    {
        _isLoading = true;
        try
        {
            Volume.ActiveValue = sound.Volume;
            DistanceAtFullVolume.ActiveValue = sound.DistanceAtFullVolume;
            DistanceAtZeroVolume.ActiveValue = sound.DistanceAtZeroVolume;
            SoundFileFullPath.ActiveValue = sound.SoundFilepath;
            IsLoaded = true;
        }
        finally
        {
            _isLoading = false;
        }
    }

    /// <summary>
    /// Builds a new Sound from the current property values on each call.
    /// </summary>
    protected override CustomObject? CurrentObject() => IsLoaded
        ? new Sound
        {
            Volume = Volume.ActiveValue,
            DistanceAtFullVolume = DistanceAtFullVolume.ActiveValue,
            DistanceAtZeroVolume = DistanceAtZeroVolume.ActiveValue,
            SoundFilepath = SoundFileFullPath.ActiveValue,
        }
        : null;

    private void Edited()
    {
        if (!_isLoading)
        {
            OnEdited();
        }
    }
}
