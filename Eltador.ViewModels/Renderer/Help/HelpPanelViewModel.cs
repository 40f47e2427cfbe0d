using Eltador.Cad;

namespace Eltador.ViewModels.Renderer.Help;

/// <summary>
/// The help side panel: the host CAD its documentation links are for, and the request to close
/// the panel, which the panel's host answers by removing it.
/// </summary>
public class HelpPanelViewModel(ICadEnvironment cadEnvironment) : ObservableObject, IDisposable
{
    public HostCad HostCad => cadEnvironment.HostCad;

    /// <summary>Raised by <see cref="CloseHelpPanel"/>.</summary>
    public event EventHandler? CloseRequested;

    public void CloseHelpPanel() => CloseRequested?.Invoke(this, EventArgs.Empty);

    public void Dispose() => CloseRequested = null;
}
