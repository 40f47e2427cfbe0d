using Eltador.AssetDeployment2.Dto.AccessGroups;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    /// <summary>
    /// Read-only access groups.
    /// </summary>
    public interface IAccessGroupApiClient : IReadOnlyApiClient<AccessGroupResponse, FilterAccessGroupRequest>
    {
    }
}
