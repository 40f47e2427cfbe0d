/*
 * The two states an asset can be in, used by AssetResponse and as a filter value in
 * FilterAssetRequest.
 */
namespace Eltador.AssetDeployment2
{
    public enum DeploymentState
    {
        Published,
        Deprecated
    }
}
