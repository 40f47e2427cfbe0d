namespace Eltador.ViewModels.Screenshot;

/// <summary>Where the chosen views are rendered.</summary>
public enum BatchRenderingType
{
    Local,
    Cloud,
}

/// <summary>The batch rendering dialog: the kind of rendering the user chose.</summary>
public class BatchRenderingViewModel : ObservableObject
{
    private BatchRenderingType _batchRenderingType;

    public BatchRenderingType BatchRenderingType
    {
        get => _batchRenderingType;
        set => SetProperty(ref _batchRenderingType, value);
    }
}
