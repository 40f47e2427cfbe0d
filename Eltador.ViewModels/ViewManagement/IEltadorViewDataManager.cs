using Eltador.Cad.Views;
using Eltador.EltadorSettings;
using Eltador.ViewModels.EltadorViews;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>The renderer's data of the host's views, kept in each document's embedded data.</summary>
public interface IEltadorViewDataManager
{
    EltadorViewData GetViewData(ICadView view);

    Task SetViewDataAsync(ICadView view, EltadorViewData data);

    bool TryGetLinkedSettingsPresetSource(ICadView view, out PresetSettingsSource presetSource);

    /// <summary>While a scope is open, the view list does not reload on the host's view events.</summary>
    IDisposable BeginEditingOperation();

    bool IsEditingOperationInProgress { get; }
}
