using System.ComponentModel;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>Whether views are being exported (then the renderer's keys are not acted on).</summary>
public partial interface IViewExportManager : INotifyPropertyChanged
{
    bool IsExportInProgress { get; }
}
