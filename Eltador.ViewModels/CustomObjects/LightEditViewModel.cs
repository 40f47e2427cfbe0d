using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

public class LightEditViewModel(ICadCustomObjects cadCustomObjects) : CustomObjectEditViewModel(cadCustomObjects)
{
    private LightEditStrategy? _strategy;

    /// <summary>The values of the selected light's kind; a new kind (an IES profile loaded on a spot) gets its strategy.</summary>
    public LightEditStrategy? Strategy
    {
        get => _strategy;
        private set
        {
            if (SetProperty(ref _strategy, value))
            {
                RaisePropertyChanged(nameof(StrategyType));
            }
        }
    }

    public Type? StrategyType => _strategy?.GetType();

    public void Load(Light light) => Strategy = LightEditStrategy.Create(light, OnStrategyChanged);

    protected override CustomObject? CurrentObject() => _strategy?.ToLight();

    private void OnStrategyChanged()
    {
        OnEdited();
        // A profile loaded on a spot light makes it an IES light, a cleared profile a spot light again.
        var light = _strategy!.ToLight();
        var kindChanged = _strategy switch
        {
            SpotLightStrategy => light is IesLight,
            IesLightEditStrategy => light is SpotLight,
            _ => false,
        };
        if (kindChanged)
        {
            Load(light);
        }
    }
}
