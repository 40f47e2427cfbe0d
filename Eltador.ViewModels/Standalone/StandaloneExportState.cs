using Eltador.ViewModels.Renderer;

namespace Eltador.ViewModels.Standalone;

/// <summary>A standalone scene export that is running, and whether it is the one uploaded to the web.</summary>
public class StandaloneExportState(IApiCaptureState apiCaptureState) : BaseCaptureState(apiCaptureState, CaptureStates.StandaloneExporting)
{
    private bool _isWebExport;

    public bool IsWebExport
    {
        get => _isWebExport;
        set => SetProperty(ref _isWebExport, value);
    }
}
