using Eltador.Cad;
using Eltador.RendererApi;
using Eltador.SystemInformation;

namespace Eltador.Views;

/// <summary>The services the driver notice reads, resolved in its constructor.</summary>
public partial class GraphicsDriversRecommendation
{
    private readonly IComputerStatsInquirer _computerStatsInquirer;
    private readonly IEltadorInstance _eltadorInstance;
    private readonly ICadEnvironment _cadEnvironment;
    private readonly Eltador.Versioning.Adapter.IVersionReader _versionReader;
    private readonly ShellExecutor _shellExecutor;
    private readonly ILogger _logger;
}
