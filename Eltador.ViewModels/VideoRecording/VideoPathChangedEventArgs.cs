using System.Collections.Specialized;

namespace Eltador.VideoRecording;

/// <summary>The keyframes of the path changed; Action is null when only the path was resent.</summary>
public sealed class VideoPathChangedEventArgs(NotifyCollectionChangedAction? action) : EventArgs
{
    public NotifyCollectionChangedAction? Action { get; } = action;
}
