/*
 * Declares the services and state that the light management panel's partial files share. Services
 * are read once in the constructor, and the edit window is tracked while it is open.
 */
using Eltador.SceneModel;
using Eltador.ViewModels;
using Eltador.ViewModels.LightManagement;
using Eltador.Views.RendererInput;

namespace Eltador.Views.LightManagement;

public partial class LightManagementPanel
{
    /// <summary>The class the panel carries while its edit window is open.</summary>
    private const string IsEditingLightsClass = "IsEditingLights";

    private readonly EltadorScene _scene;
    private readonly KeyInputHandler _keyInputHandler;
    private readonly IEltadorKeyboard _keyboard;
    private readonly IProjectSettings _projectSettings;
    private readonly ILightManagement _lightManagement;
    /// <summary>
    /// Handlers built on this lifetime are removed when the application mode's subscription
    /// lifetime ends.
    /// </summary>
    private readonly Autofac.ILifetimeScope _applicationStateLifetime;
    /// <summary>
    /// Non-null only while an edit window is open, and it makes a second edit request do nothing.
    /// </summary>
    private Avalonia.Controls.Window? _editWindow;
}
