using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.Hmd;
using Eltador.ViewModels;
using Eltador.ViewModels.PaperModel;

namespace Eltador.Views.Settings.Visual;

public partial class PaperModelSettings
{
    // The expander's state outlives the page, so a page made again opens as the last one was left.
    private static bool _isExpanded;

    private readonly ICadEnvironment _cadEnvironment;
    private readonly IApplicationState _applicationState;
    private readonly IHmdState _hmdState;
    private readonly IShutdownManager _shutdownManager;
    private readonly PaperModelViewModel _viewModel;
    private EltadorWindow? _settingsWindow;
    private EltadorWindow? _ownerWindow;
}
