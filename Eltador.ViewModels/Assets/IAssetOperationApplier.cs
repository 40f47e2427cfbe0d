namespace Eltador.ViewModels.Assets;

/// <summary>Applies the scene's pending asset operations to the CAD model (the plug-in's asset operations).</summary>
public interface IAssetOperationApplier
{
    /// <summary>Applies the operations in order, reporting how many are done; returns those that failed.</summary>
    Task<IList<(IAssetOperation Operation, Exception Error)>> ApplyAsync(IReadOnlyList<IAssetOperation> operations, IProgress<int> progress);
}
