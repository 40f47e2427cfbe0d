namespace Eltador.ViewModels.Renderer;

/// <summary>Hands out the ids of objects the views create in the renderer, one counter per kind.</summary>
public partial class EltadorViewIdManager
{
    public IdCounter RoomIds { get; } = new();

    /// <summary>Ids counting up from 1; a reset starts again from 1.</summary>
    public class IdCounter
    {
        private uint _last;

        public uint GetId() => Interlocked.Increment(ref _last);

        public void Reset() => Interlocked.Exchange(ref _last, 0);
    }
}
