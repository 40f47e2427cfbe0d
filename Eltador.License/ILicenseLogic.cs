using System.ComponentModel;

namespace Eltador.License;

/// <summary>Which paid features the current licence opens, and whether to offer buying one.</summary>
public interface ILicenseLogic : INotifyPropertyChanged
{
    bool IsCommercial { get; }
    bool IsTrial { get; }
    bool IsBuyEltadorButtonVisible { get; }
    bool IsFeatureExeExportAvailable { get; }
    bool IsFeatureAiEnhancerAvailable { get; }
    bool IsFeatureVerasAvailable { get; }
    bool IsFeatureScreenshotAvailable { get; }
    bool IsFeatureVideoAvailable { get; }
    bool IsFeaturePanoramaAvailable { get; }
    bool IsFeatureWebStandaloneAvailable { get; }
}
