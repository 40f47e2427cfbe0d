using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

/// <summary>
/// Editing tool for a light that already exists in the model. It builds a strategy from the
/// instance's stored data, seeds the strategy's model from the instance transformation, and offers
/// the model's own actions plus the strategy's extra handles. Each finished action saves the data
/// and transformation through the connector; intermediate changes go out as preview data, and
/// cancelling restores the selected instance. Clicking another instance that holds custom-object
/// data re-runs Initialize on it.
/// </summary>
public class EditCustomObjectTool : ToolBase
{
    private readonly ISketchupCustomObjectToolConnector _customObjectToolConnector;
    private readonly ICustomObjectStrategyFactory _customObjectStrategyFactory;
    private readonly CustomObjectSerializer _customObjectSerializer;
    private readonly ISketchupFactory _sketchupFactory;
    private ICustomObjectStrategy _customObjectStrategy;

    public EditCustomObjectTool(ISketchup sketchup,
        ICadDispatcher dispatcher,
        ILogger logger,
        ISketchupCustomObjectToolConnector customObjectToolConnector,
        ICustomObjectStrategyFactory customObjectStrategyFactory,
        CustomObjectSerializer customObjectSerializer,
        ISketchupFactory sketchupFactory)
        : base(sketchup, dispatcher, logger)
    {
        _customObjectToolConnector = customObjectToolConnector;
        _customObjectStrategyFactory = customObjectStrategyFactory;
        _customObjectSerializer = customObjectSerializer;
        _sketchupFactory = sketchupFactory;
    }

    public void Initialize(IComponentInstance instance, CustomObject data)
    {
        // Null data or a strategy the factory cannot build leaves the tool with no actions. The
        // later null-conditional calls then return no extents and draw nothing.
        _customObjectStrategy = data != null ? _customObjectStrategyFactory.CreateStrategy(data) : null;
        if (_customObjectStrategy == null)
        {
            InitializeAvailableActions([]);
            return;
        }
        
        // The model must be seeded before the actions are built, because the actions read and
        // write the model's state.
        _customObjectStrategy.Model.InitializeFromTransformation(instance.Model, instance.Transformation);
        var actions = _customObjectStrategy.Model.GetActions(Sketchup, _sketchupFactory)
                .Concat(_customObjectStrategy.CreateAdditionalEditTools(Sketchup, _sketchupFactory))
                .ToArray();
        InitializeAvailableActions(actions);

        foreach (var action in actions)
        {
            // Every action, whether a placement step or an extra handle, persists the state when
            // it finishes, so each completed edit is saved on its own.
            action.Finished += (sender, args) =>
            {
                _customObjectToolConnector.SaveData(_customObjectStrategy.Data, _customObjectStrategy.Model.GetCurrentTransformation());
            };
        }
    }

    protected override void DeactivateCore(IView view)
    {
        _customObjectToolConnector.UpdateAfterToolDeactivation(this);
    }

    protected override BoundingBox GetExtentsCore()
    {
        return _customObjectStrategy?.GetToolExtents();
    }
    
    protected override void DrawCore(IView view)
    {
        _customObjectStrategy?.DrawTool(view);
    }

    /// <summary>
    /// The selected instance is restored to undo the partial drag before the active action is
    /// cleared.
    /// </summary>
    protected override void CancelDuringActiveAction()
    {
        RestoreSnapshot();
        SetActiveAction(null);
    }

    protected override void RestoreSnapshot()
    {
        _customObjectToolConnector.RestoreSelectedInstance();
    }

    protected override void SendModelChanges()
    {
        _customObjectToolConnector.SetPreviewData(_customObjectStrategy.Data, _customObjectStrategy.Model.GetCurrentTransformation());
    }

    protected override void OnLeftButtonDownFallback(int flags, int x, int y, IView view)
    {
        var instance = view.PickInstance(x, y);
        if (instance != null)
        {
            // Instances whose definition yields no custom object are ignored, so a click on
            // ordinary geometry keeps the current edit target.
            var customObject = _customObjectSerializer.Read(instance.Definition);
            if (customObject != null)
            {
                view.Invalidate();
                // The clicked instance is selected before Initialize, which then rebuilds the
                // actions for the new instance.
                instance.Model.Selection.Set(instance);
                Initialize(instance, customObject);
            }
        }
    }
}
