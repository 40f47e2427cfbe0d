/*
 * Immutable records for the renderer objects the host keeps, and the contract through which they
 * move between renderer and host. The renderer passes a CustomObject to place, preview or write
 * back the selected object. The host reports selection changes and requests to save a native
 * object through events. The base records carry no data, so a test on the concrete record type
 * tells which kind of object is meant.
 */
using Eltador.Cad.Documents;
using Eltador.Events;

namespace Eltador.Cad.CustomObjects;

/// <summary>An object of the renderer that the host keeps as a component: a light, a sound or a linked model file.</summary>
public abstract record CustomObject;

/// <summary>
/// Groups the light records so that one type test tells a light from a sound or a linked document.
/// </summary>
public abstract record Light : CustomObject;

/// <summary>A point light whose source is a sphere of the given radius (metres).</summary>
public record SphericalLight : Light
{
    public double LuminousIntensity { get; init; }
    public double LightSourceRadius { get; init; }
}

public record SpotLight : Light
{
    public double LuminousIntensity { get; init; }
    public double BeamAngle { get; init; }
}

public record IesLight : Light
{
    public double LuminousIntensity { get; init; }
    public byte[]? IesFileContent { get; init; }
    public string? FilenameHint { get; init; }
}

public record LinearLight : Light
{
    public double LuminousIntensity { get; init; }
    public double Length { get; init; }
}

/// <summary>
/// Unlike the spherical, spot, IES and linear lights, this record and DiskLight give LuminousPower
/// rather than LuminousIntensity.
/// </summary>
public record RectangularLight : Light
{
    public double LuminousPower { get; init; }
    public double Length { get; init; }
    public double Width { get; init; }
}

public record DiskLight : Light
{
    public double LuminousPower { get; init; }
    public double LightSourceRadius { get; init; }
}

public record Sound : CustomObject
{
    public double Volume { get; init; }
    public string? SoundFilepath { get; init; }
    public double DistanceAtFullVolume { get; init; }
    public double DistanceAtZeroVolume { get; init; }
}

public record ExternalDocument : CustomObject
{
    public string? Filepath { get; init; }
}

public interface ICadCustomObjects
{
    event EventHandler<AsyncEventArgs>? OpenCustomObjectsDialogRequested;
    event EventHandler<SelectedObjectChangedEventArgs>? SelectedObjectChanged;
    event EventHandler<SaveNativeObjectAsExternalDocumentRequestEventArgs>? SaveNativeObjectAsExternalDocumentRequested;
    Task RequestOpenCustomObjectsDialogAsync();
    Task PlaceNewObjectAsync(CustomObject data);
    Task SetPreviewOfSelectedObjectAsync(CustomObject data);
    Task WriteSelectedObjectAsync(CustomObject data);
    Task EnterEditToolAsync();
    Task SaveNativeObjectAsExternalDocumentAsync(ICadDocument document, string nativeObjectId, string filepath);
}

public class SelectedObjectChangedEventArgs : EventArgs
{
    public CustomObject? CustomObjectData { get; init; }
    public bool CanActivateEditTool { get; init; }
}

/// <summary>
/// Every property defaults to null. A handler must check Document and NativeObjectId before passing
/// them to SaveNativeObjectAsExternalDocumentAsync, which takes them as non-null.
/// </summary>
public class SaveNativeObjectAsExternalDocumentRequestEventArgs : AsyncEventArgs
{
    public ICadDocument? Document { get; init; }
    public string? NativeObjectId { get; init; }
    public string? NameHint { get; init; }
}
