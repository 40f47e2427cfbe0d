/*
 * Placement tool that walks the user through a light's placement steps in order. Finishing each
 * action activates the next one, and finishing the last raises OnFinished. Extents and drawing are
 * reported only once the model has enough input to be valid.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public partial class PlaceCustomObjectTool : ToolBase
{
    private readonly ISketchupCustomObjectToolConnector _customObjectToolConnector;
    private readonly ICustomObjectStrategyFactory _customObjectStrategyFactory;
    private readonly ISketchupFactory _sketchupFactory;
    private readonly ICadDispatcher _dispatcher;
    private readonly ILogger _logger;
    private ICustomObjectStrategy _customObjectStrategy;

    public PlaceCustomObjectTool(ISketchup sketchup,
        ICadDispatcher dispatcher,
        ILogger logger,
        ISketchupCustomObjectToolConnector customObjectToolConnector,
        ICustomObjectStrategyFactory customObjectStrategyFactory,
        ISketchupFactory sketchupFactory) : base(sketchup, dispatcher, logger)
    {
        _logger = logger;
        _dispatcher = dispatcher;
        _customObjectToolConnector = customObjectToolConnector;
        _customObjectStrategyFactory = customObjectStrategyFactory;
        _sketchupFactory = sketchupFactory;
    }

    public void Initialize(CustomObject data)
    {
        // Data must map to a strategy, and the model must yield at least one action, since the
        // first and last actions are used without checks.
        _customObjectStrategy = _customObjectStrategyFactory.CreateStrategy(data);
        var actions = _customObjectStrategy.Model.GetActions(Sketchup, _sketchupFactory).ToArray();
        // Starting at 1 wires each action to its predecessor, forming a chain: finishing step i-1
        // activates step i.
        for (var i = 1; i < actions.Length; ++i)
        {
            var lastAction = actions[i - 1];
            var action = actions[i];
            lastAction.Finished += (sender, args) =>
            {
                SetActiveAction(action);
            };
        }
        actions.Last().Finished += OnFinished;
        InitializeAvailableActions(actions);
        // Placement starts immediately on the first step without waiting for a click.
        SetActiveAction(actions[0]);
    }

    protected override BoundingBox GetExtentsCore()
    {
        // Before the first point is set, the model is invalid, so nothing is drawn and the extents
        // are empty.
        if (_customObjectStrategy.Model.IsValid)
        {
            return _customObjectStrategy.GetToolExtents();
        }

        return BoundingBox.Empty;
    }
    
    protected override void DrawCore(IView view)
    {
        if (_customObjectStrategy.Model.IsValid)
        {
            _customObjectStrategy.DrawTool(view);
        }
    }
}
