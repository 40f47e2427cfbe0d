/*
 * The CAD abstraction's base contracts: the facade, the host's capabilities, environment and
 * version, and the request services (licence, settings, dialogs, uploads, stored renderings).
 */
using Eltador.Cad.Assets;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.Materials;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.SiteLocations;
using Eltador.Cad.Sounds;
using Eltador.Cad.Views;
using Eltador.Core.Logging;
using Eltador.Events;
using Eltador.Threading;

namespace Eltador.Cad;

/// <summary>The whole CAD host as the renderer side sees it.</summary>
public interface ICad
{
    ICadConfiguration Configuration { get; }
    ICadEnvironment Environment { get; }
    ICadDocuments Documents { get; }
    ICadViews Views { get; }
    ICadMaterials Materials { get; }
    ICadRenderingSync RenderingSync { get; }
    ICadAssets Assets { get; }
    ICadSound Sound { get; }
    ICadEmbeddedData EmbeddedData { get; }
    ICadSiteLocations SiteLocations { get; }
    ICadStoredRenderings StoredRenderings { get; }
    ICadLicense License { get; }
    ICadSettings Settings { get; }
    ICadFeedbackDialog FeedbackDialog { get; }
    ICadAboutDialog AboutDialog { get; }
    ICadUploadManagement UploadManagement { get; }
}

public interface ICadConfiguration
{
    bool HasRpcSupport { get; }
    bool IsBimSupported { get; }
    string NameForViews { get; }
    bool AllowCadInputDuringExport { get; }
    bool AreMaterialPersistentIdsSupported { get; }
}

public enum HostCad
{
    SketchUp,
    Sketchup = SketchUp,
    Revit,
    Archicad,
    Rhino,
    Vectorworks,
    None,
}

public interface ICadEnvironment
{
    HostCad HostCad { get; }
    string HostBrandName { get; }
    CadVersion SemanticHostVersion { get; }
    /// <summary>The host's version information, whose informational form names the host and its version.</summary>
    CadVersion CadVersionInformation { get; }
    nint GetHostWindowHandle();
    Task SetEltadorVersionAsync(string version);
}

/// <summary>The host environment; derived classes answer on the CAD thread through Dispatcher.</summary>
public abstract class CadEnvironment(ICadDispatcher dispatcher, ILogger logger) : ICadEnvironment
{
    protected ICadDispatcher Dispatcher { get; } = dispatcher;
    protected ILogger Logger { get; } = logger;

    public abstract HostCad HostCad { get; }
    public abstract string HostBrandName { get; }
    public abstract CadVersion SemanticHostVersion { get; }
    /// <summary>A host with one version record gives it here too.</summary>
    public virtual CadVersion CadVersionInformation => SemanticHostVersion;
    public abstract nint GetHostWindowHandle();
    public abstract Task SetEltadorVersionAsync(string version);
}

/// <summary>A host version, given as the host writes it.</summary>
public abstract record CadVersion(string Version)
{
    /// <summary>major.minor.patch</summary>
    public abstract string ToSemanticString();

    /// <summary>The version as shown to the user.</summary>
    public virtual string ToInformationalString() => Version;

    /// <summary>The first three numbers of the version as major.minor.patch, missing ones 0: "24.0.553.1" gives "24.0.553".</summary>
    public string GetThreeDigitString()
    {
        var numbers = (Version ?? string.Empty).Split('.', StringSplitOptions.RemoveEmptyEntries)
            .Select(part => int.TryParse(new string(part.TakeWhile(char.IsDigit).ToArray()), out var number) ? number : 0)
            .Concat([0, 0, 0])
            .Take(3);
        return string.Join('.', numbers);
    }

    public override string ToString() => ToInformationalString();
}

public interface ICadLicense
{
    event EventHandler<AsyncEventArgs> OpenEltadorStoreRequested;
    event EventHandler<AsyncEventArgs> OpenUserAreaRequested;
    Task RequestOpenEltadorStoreAsync();
    Task RequestOpenUserAreaAsync();
}

public interface ICadSettings
{
    event EventHandler<AsyncEventArgs> OpenGeneralSettingsDialogRequested;
    Task RequestOpenGeneralSettingsDialogAsync();
}

public interface ICadFeedbackDialog
{
    event EventHandler<AsyncEventArgs> OpenFeedbackDialogRequested;
    Task RequestOpenFeedbackDialogAsync();
}

public interface ICadAboutDialog
{
    event EventHandler<AsyncEventArgs> OpenAboutDialogRequested;
    Task RequestOpenAboutDialogAsync();
}

public interface ICadUploadManagement
{
    event EventHandler<AsyncEventArgs> OpenUploadManagementDialogRequested;
    Task RequestOpenUploadManagementDialogAsync();
}

public interface ICadStoredRenderings
{
    event EventHandler<TakeScreenshotRequestEventArgs> TakeScreenshotRequested;
    Task StoreScreenshotAsync(ICadDocument targetDocument, string viewName, string sourceFilename);
}

public class TakeScreenshotRequestEventArgs : EventArgs
{
    public ICadDocument? Document { get; init; }
    public string? ViewName { get; init; }
}

/// <summary>An object of the CAD whose host object is gone.</summary>
public class ObjectInvalidException(object invalidObject) : Exception($"{invalidObject} is no longer valid")
{
    public object InvalidObject { get; } = invalidObject;
}
