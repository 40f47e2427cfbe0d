using Eltador.AssetDeployment2.Dto.ContentProviders;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    /// <summary>
    /// Read-only content providers.
    /// </summary>
    public interface IContentProviderApiClient : IReadOnlyApiClient<ContentProviderResponse, FilterContentProviderRequest>
    {
    }
}
