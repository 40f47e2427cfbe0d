using Eltador.Cad.Documents;
using Eltador.Events;
using GlmSharp;

namespace Eltador.Cad.Assets;

public interface ICadAssets
{
    IAssetPlacementStrategy[] PlacementStrategies { get; }
    event EventHandler<AssetPlacedEventArgs>? AssetPlaced;
    event EventHandler<AsyncEventArgs>? OpenAssetLibraryRequested;
    event EventHandler<LinkAssetToFamilyEventArgs>? LinkAssetToFamilyRequested;
    TransformationCapabilities AssetTransformationCapabilities { get; }
    Task RequestOpenAssetLibraryAsync();
}

/// <summary>One way of placing a library asset into the model.</summary>
public interface IAssetPlacementStrategy
{
    event EventHandler<AssetPlacedEventArgs>? AssetPlaced;
    string DisplayName { get; }
    string? PlacementMode { get; }
    Task<AssetPlacementResult> PlaceAssetAsync(PlaceableAsset asset, string? parametricOptionsData);
}

/// <summary>Where a library asset comes from; the views' custom assets (the user's local asset folder) are the plug-in's local ones.</summary>
public enum AssetSourceType
{
    Remote,
    Local,
    Offline,
    Custom = Local,
}

/// <summary>A library asset with the proxy mesh (metres, Y up) that stands for it in the model.</summary>
public record PlaceableAsset
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public AssetSourceType AssetSource { get; init; }
    public vec3[] Points { get; init; } = [];
    public int[] TriangleIndices { get; init; } = [];
}

public record AssetPlacementResult
{
    public bool Succeeded { get; private init; }
    public bool Canceled { get; private init; }
    public bool ConsumeTool { get; private init; }
    public bool ReportCancel { get; private init; }
    public bool ReportError { get; private init; }
    public string? ErrorMessage { get; private init; }

    public static AssetPlacementResult CreateSucceeded(bool consumeTool) => new() { Succeeded = true, ConsumeTool = consumeTool };

    public static AssetPlacementResult CreateFailed(bool reportError, string? errorMessage) => new() { ReportError = reportError, ErrorMessage = errorMessage };

    public static AssetPlacementResult CreateCanceled(bool reportCancel) => new() { Canceled = true, ReportCancel = reportCancel };
}

public class AssetPlacedEventArgs : EventArgs
{
    public Guid AssetId { get; init; }
    public AssetSourceType AssetSource { get; init; }
    public IAssetPlacementStrategy? Strategy { get; init; }
}

public class LinkAssetToFamilyEventArgs : EventArgs
{
}

public record TransformationCapabilities
{
    public bool Mirroring { get; init; }
    public bool NonUniformScaling { get; init; }
    public bool ArbitraryMatrix { get; init; }
    /// <summary>Scaling by one factor; a host that scales each axis on its own or takes any matrix scales uniformly too.</summary>
    public bool UniformScaling { get => field || NonUniformScaling || ArbitraryMatrix; init; }
}

/// <summary>A change of placed assets the renderer asks for; instances are named by their flat-world id.</summary>
public interface ICadAssetOperation
{
}

public record CreateOperation(PlaceableAsset Asset, dmat4 Transformation, string? ParametricOptionsData = null) : ICadAssetOperation;

public record ModifyOperation(long AssetInstanceId, dmat4 Transformation, string? ParametricOptionsData = null) : ICadAssetOperation;

public record DeleteOperation(long AssetInstanceId) : ICadAssetOperation;

public record AssetOperationResult
{
    public static AssetOperationResult Success { get; } = new();

    public Exception? Error { get; private init; }

    public static AssetOperationResult Exception(Exception exception) => new() { Error = exception };
}
