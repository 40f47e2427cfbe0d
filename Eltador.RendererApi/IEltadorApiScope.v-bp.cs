namespace Eltador.RendererApi;

public partial interface IEltadorApiScope
{
    /// <summary>The renderer's room API for building performance; a renderer without it answers false.</summary>
    bool TryGetBuildingPerformanceApi(out IBuildingPerformanceApi api)
    {
        api = null!;
        return false;
    }
}
