/*
 * The end of a placement: the last step creates the object's definition and instance in the model
 * and hands the instance to the edit tool; cancelling leaves the model as it was.
 */
namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public partial class PlaceCustomObjectTool
{
    private void OnFinished(object? sender, EventArgs e)
    {
        var model = Sketchup.ActiveModel!;
        var instance = _customObjectStrategy.CreateDefinitionAndInstance(model);
        model.PopTool();
        _customObjectToolConnector.EnterTool(instance);
    }

    protected override void CancelDuringActiveAction()
    {
        SetActiveAction(null);
        Sketchup.ActiveModel?.PopTool();
    }
}
