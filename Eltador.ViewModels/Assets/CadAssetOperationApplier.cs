using Eltador.Cad.Assets;
using Eltador.Cad.Remote;

namespace Eltador.ViewModels.Assets;

/// <summary>Applies the scene's asset operations to the document the renderer's CAD session renders (the plug-in's asset operations).</summary>
public class CadAssetOperationApplier(RemoteCadConsumer? consumer = null) : IAssetOperationApplier
{
    public async Task<IList<(IAssetOperation Operation, Exception Error)>> ApplyAsync(IReadOnlyList<IAssetOperation> operations, IProgress<int> progress)
    {
        if (consumer?.Session is not { } session)
        {
            return operations.Select(operation => (operation, (Exception)new InvalidOperationException("No CAD document takes asset changes."))).ToList();
        }
        AssetOperationResult[] results;
        try
        {
            results = await session.ExecuteAssetOperationsAsync(progress, operations.Select(ToCadOperation).ToArray());
        }
        catch (Exception ex)
        {
            return operations.Select(operation => (operation, ex)).ToList();
        }
        return operations.Zip(results).Where(r => r.Second.Error is not null).Select(r => (r.First, r.Second.Error!)).ToList();
    }

    /// <summary>A placed asset is created from its placeholder; a modified or deleted one is named by its flat-world instance id.</summary>
    private static ICadAssetOperation ToCadOperation(IAssetOperation operation) => operation switch
    {
        ModifyAssetOperation { Placeholder: var placed } => new ModifyOperation(placed.Id, placed.Transformation),
        CreateAssetOperation { Placeholder: var placeholder } => new CreateOperation(new PlaceableAsset
        {
            Id = placeholder.VariantId,
            Name = placeholder.LogDescription,
            AssetSource = placeholder.Source,
            Points = placeholder.Outline.Points,
            TriangleIndices = placeholder.Outline.TriangleIndices,
        }, placeholder.Transformation),
        _ => new DeleteOperation(operation.Item.Id),
    };
}
