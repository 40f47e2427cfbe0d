using System.ComponentModel;

namespace Eltador.License;

/// <summary>What the current licence allows (LicenseLogic answers from the licence session).</summary>
public partial interface ILicenseLogic : INotifyPropertyChanged
{
    bool IsFeatureVideoAvailable { get; }
}
