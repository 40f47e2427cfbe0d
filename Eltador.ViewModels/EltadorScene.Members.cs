namespace Eltador.ViewModels;

public partial class EltadorScene
{
    private readonly SemaphoreSlim _updateSuppression = new(1, 1);

    /// <summary>
    /// Holds the scene's changes in a batch update until the returned handle is disposed (while the
    /// scene is exported); waits while another export holds them.
    /// </summary>
    public async Task<IDisposable> BeginUpdateSuppressionAsync(CancellationToken cancellationToken)
    {
        await _updateSuppression.WaitAsync(cancellationToken).ConfigureAwait(false);
        return new UpdateSuppression(this, BeginBatchUpdate());
    }

    private sealed class UpdateSuppression(EltadorScene scene, BatchUpdate batchUpdate) : Disposable
    {
        protected override void Dispose(bool disposing)
        {
            batchUpdate.Dispose();
            scene._updateSuppression.Release();
        }
    }

    /// <summary>How the renderer shows the CAD's world.</summary>
    public CadWorldState CadWorld { get; } = new();
}

/// <summary>How the renderer shows the CAD's world: whether the light icons are drawn over it.</summary>
public class CadWorldState : ObservableObject
{
    private bool _showLightIcons = true;

    public bool ShowLightIcons
    {
        get => _showLightIcons;
        set => SetProperty(ref _showLightIcons, value);
    }
}
