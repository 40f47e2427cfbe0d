namespace Eltador.RendererApi;

public partial interface IEltadorApiScope
{
    /// <summary>The renderer's room API for building performance; a renderer without it answers false.</summary>
    bool TryGetBuildingPerformanceApi(out IBuildingPerformanceApi api)
    {
        api = null!;
        return false;
    }

    /// <summary>The renderer's standalone export; a renderer without it answers false.</summary>
    bool TryGetStandaloneApi(out IStandaloneApi api)
    {
        api = null!;
        return false;
    }

    /// <summary>The renderer's still capture; a renderer without it answers false.</summary>
    bool TryGetScreenshotApi(out IScreenshotApi api)
    {
        api = null!;
        return false;
    }

    bool TryGetCaptureApi(out ICaptureApi api);
}
