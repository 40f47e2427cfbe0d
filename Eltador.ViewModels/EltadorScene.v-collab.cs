namespace Eltador.ViewModels;

public partial class EltadorScene
{
    private readonly SemaphoreSlim _updateSuppression = new(1, 1);

    /// <summary>Whether the scene's updates are held off (while it is exported).</summary>
    public bool IsUpdateSuppressed => _updateSuppression.CurrentCount == 0;

    /// <summary>Holds the scene's updates off until the returned handle is disposed; waits while another holds them.</summary>
    public async Task<IDisposable> BeginUpdateSuppressionAsync(CancellationToken cancellationToken)
    {
        await _updateSuppression.WaitAsync(cancellationToken).ConfigureAwait(false);
        RaisePropertyChanged(nameof(IsUpdateSuppressed));
        return new UpdateSuppression(this);
    }

    private sealed class UpdateSuppression(EltadorScene scene) : Disposable
    {
        protected override void Dispose(bool disposing)
        {
            scene._updateSuppression.Release();
            scene.RaisePropertyChanged(nameof(IsUpdateSuppressed));
        }
    }
}
