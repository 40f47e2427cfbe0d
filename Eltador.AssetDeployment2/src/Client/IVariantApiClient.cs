using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    /// <summary>
    /// Read-only variants.
    /// </summary>
    public interface IVariantApiClient : IReadOnlyApiClient<VariantResponse, FilterVariantRequest>
    {
    }
}
