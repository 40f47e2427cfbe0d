using Eltador.SiteContext;

namespace Eltador.ViewModels.SiteContext;

/// <summary>The site-context mode's panel and tool strip: the active edit tool.</summary>
public partial class SiteContextPanelViewModel : ObservableObject
{
    private SiteContextInteractionTool _activeTool = SiteContextInteractionTool.Translate;

    public SiteContextInteractionTool ActiveTool
    {
        get => _activeTool;
        set => SetProperty(ref _activeTool, value);
    }
}
