using System.Collections.Generic;
using Avalonia.Input;
using Eltador.Cad;
using Eltador.EltadorSettings;

namespace Eltador.Views.ViewManagement;

public partial class ViewEditPanel
{
    /// <summary>The keys that push a number field's value to the renderer at once.</summary>
    private static readonly HashSet<Key> keys = [Key.Enter, Key.Up, Key.Down, Key.PageUp, Key.PageDown];

    private readonly VisualSettingsManager _visualSettingsManager;
    private readonly ICadEnvironment _cadEnvironment;
    private WeakSubscriptionLifetime? _dataContextWeakSubscriptionLifetime;
}
