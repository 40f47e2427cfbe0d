using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    /// <summary>
    /// Read-only render-ready assets.
    /// </summary>
    public interface IRenderAssetApiClient : IReadOnlyApiClient<RenderAssetResponse, FilterAssetRequest?>
    {
    }
}
